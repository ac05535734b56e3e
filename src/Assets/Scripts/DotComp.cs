/*
 * A mouse-dragged blob that links to other dots on contact. All motion goes through one velocity
 * vector that the cursor, bonds and other scripts add to and that Update damps by 10% each frame.
 * On contact the touched dot creates the shared BondComp and both sides record the link; a first
 * link wakes an inactive dot. On a break, one side asks the level manager to keep the larger
 * group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DotComp : MonoBehaviour
{
    [SerializeField]
    private BondComp _bondPrefab;
    
    [SerializeField]
    private float _moveSpeed;
    
    [SerializeField]
    private GameObject _closeEye;

    [SerializeField]
    private GameObject _whiteFace;

    [SerializeField]
    private float _bondEnergyDepletionRate;

    [SerializeField]
    public bool _isActive = false;

    /// <summary>
    /// Vampires weaken nearby bonds every _suckInterval seconds once woken; LevelMgr makes one in
    /// three spawned dots vampires.
    /// </summary>
    [SerializeField]
    public bool _isVampire = false;

    [SerializeField]
    private float _suckInterval;
    
    private Vector3 _velocity;

    private Vector3 _tempMouseWorldPos;

    private bool _isSeeking = false;

    public List<DotComp> _connectedDots;

    /// <summary>
    /// Zero means unassigned; set to 1 or 2 only during a bond break check.
    /// </summary>
    public int _group = 0;

    private List<BondComp> _bonds;

    private bool _isAscended = false;

    private static Action _callback; 
    
    void Start()
    {
        _connectedDots = new List<DotComp>();
        _bonds = new List<BondComp>();

        if (_isActive)
        {
            Debug.Log(gameObject.name);
            LevelMgr.Instance.RegisterDot(this);
        }

        LeanTween.alpha(_whiteFace, 0, 0.0001f);
    }

    /// <summary>
    /// Weakens this dot's bonds and each neighbour's every interval until Deactivate stops it.
    /// </summary>
    private IEnumerator SuckNow()
    {
        while (true)
        {
            yield return new WaitForSeconds(_suckInterval);
            WeakenYourBonds();
            foreach (var c in _connectedDots)
            {
                c.WeakenYourBonds();
            }
        }
    }

    private void Update()
    {
        if (_isSeeking == true)
        {
            _tempMouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            _tempMouseWorldPos.z = 0;

            _velocity += (_tempMouseWorldPos - transform.position) * 0.5f;
    
            // A lone dot held near the top or bottom screen edge (mouse y above 780 or below 20
            // pixels) nudges the camera's target height by 0.01 per frame.
            if (_connectedDots.Count == 0)
            {
                Debug.Log(Input.mousePosition.y);
                if (Input.mousePosition.y >  780)
                {
                    LevelMgr.Instance.AddVerticalVelocity(0.01f);
                }
                else if (Input.mousePosition.y < 20)
                {
                    LevelMgr.Instance.AddVerticalVelocity(-0.01f);
                }
            }
        }

        // With _moveSpeed 1, a velocity of 10 moves 10 units per second this frame and falls to 9
        // for the next.
        transform.position += _velocity * Time.deltaTime * _moveSpeed;
        _velocity *= 0.9f;
    }

    private void OnMouseDown()
    { 
        if (_isActive == false)
            return;
        
        _isSeeking = true;
    }

    private void OnMouseUp()
    {
        if (_isActive == false)
            return;
        
        _isSeeking = false;
    }

    /// <summary>
    /// The touched dot builds the bond and returns it, so both dots hold the same BondComp; this
    /// dot's own ConnectTo only records the link.
    /// </summary>
    public void TouchOthers(DotComp dot)
    {
        if (_connectedDots.Contains(dot) == false)
        {
            var newBond = dot.ConnectTo(this, true);
            ConnectTo(dot);
            _bonds.Add(newBond);
        }
    }

    /// <summary>
    /// Duplicate links are ignored and return null. With createBond set, the new bond is
    /// initialised with the other dot as its first end, stored here and returned.
    /// </summary>
    public BondComp ConnectTo(DotComp dot, bool createBond = false)
    {
        if (_connectedDots.Contains(dot) == false)
        {
            _connectedDots.Add(dot);

            if (_isActive == false)
            {
                _isActive = true;
                LeanTween.alpha(_closeEye, 0, 0.2f);
                LevelMgr.Instance.RegisterDot(this);
                if (_isVampire == true)
                    StartCoroutine(SuckNow());
            }

            if (createBond == true)
            {
                var newBond = Instantiate(_bondPrefab);
                newBond.Init(dot, this);
                _bonds.Add(newBond);

                return newBond;
            }
        }

        return null;
    }

    /// <summary>
    /// Bonds call this on both ends in turn. With at most one dot held, exactly one of the two
    /// calls reaches BreakBond, and it passes the held dot first, so the held side wins ties.
    /// </summary>
    public void DisconnectFrom(DotComp dot, BondComp bond)
    {
        Debug.Log("b4" + _connectedDots.Count);
        if (_connectedDots.Contains(dot))
        {
            _connectedDots.Remove(dot);
        }

       Debug.Log("after" + _connectedDots.Count);
        
        if (_bonds.Contains(bond))
        {
            _bonds.Remove(bond);
        }

        if (_isSeeking == true || (dot._isSeeking == false && dot._connectedDots.Contains(this) == false))
            LevelMgr.Instance.BreakBond(this, dot);
    }

    public void PullDotTowards(Vector3 pos)
    {
        _velocity += (pos - transform.position) * 0.5f;
    }

    public void PushDotAway(Vector3 pos)
    {
        _velocity -= (pos - transform.position) * 0.5f;
    }

    public void WeakenYourBonds()
    {
        foreach (var bond in _bonds)
        {
            if (bond != null)
                bond.Weaken();
        }
    }

    public void AddEnergy()
    {
        if (_bonds.Count > 0)
        {
            foreach (var bond in _bonds)
            {
                bond.Strengthen(this);
            }
        }
    }

    public void ResetGroup()
    {
        _group = 0;
    }

    /// <summary>
    /// Flood fill: an already assigned dot returns at once, so cycles end.
    /// </summary>
    public void SetGroup(int groupNo)
    {
        if (_group == 0)
        {
            _group = groupNo;
            Debug.Log("after after" + _connectedDots.Count);
            foreach (var c in _connectedDots)
            {
                c.SetGroup(groupNo);
            }
        }
    }

    public void Deactivate()
    {
        foreach (var b in _bonds)
        {
            if (b != null)
                Destroy(b.gameObject);
        }

        _connectedDots.Clear();
        _bonds.Clear();
        _isActive = false;
        _isSeeking = false;
        LeanTween.alpha(_closeEye, 1, 0.2f);

        if (_isVampire == true)
            StopAllCoroutines();
    }

    public void OpenEye()
    {
        LeanTween.alpha(_closeEye, 0, 0.2f);
    }

    /// <summary>
    /// Rises to y 80 over a second, then fades the white face in while drifting on to y 100.
    /// </summary>
    public void Ascend()
    {
        _isSeeking = false;
        _isActive = false;
        _velocity = Vector3.zero;

        LeanTween.moveY(gameObject, 80, 1).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
        {
            LeanTween.alpha(_whiteFace, 1, 0.2f).setEase(LeanTweenType.easeInSine);
            LeanTween.moveY(gameObject, 100, 1.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
            {
            });
        });
    }
}
