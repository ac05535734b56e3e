/*
 * Simulates an elastic link between two dots once Init supplies them. Each frame it redraws the
 * line and, by squared distance, pulls both dots toward their midpoint when stretched or pushes
 * them apart when too close. Overstretching costs strength; at zero the bond disconnects both
 * dots, plays the break sound and destroys itself. Line width tracks strength.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BondComp : MonoBehaviour
{
    //Dot1-dot2 squared distance
    [SerializeField]
    private float _maxStretch;

    /// <summary>
    /// Line width is strength times 0.1, so 3 draws 0.3 wide; Strengthen caps it at 5 and Weaken
    /// keeps it at least 1.
    /// </summary>
    [SerializeField]
    private int _strength = 1;

    /// <summary>
    /// Between min and optimal the bond rests and re-arms stretch damage.
    /// </summary>
    [SerializeField]
    private float _optimalStretch;

    [SerializeField]
    private float _minStretch;

    [SerializeField]
    private GameObject _bubblePrefab;
    
    [SerializeField]
    private AudioClip _formSFX;
    
    [SerializeField]
    private AudioClip _breakSFX;
    
    [SerializeField]
    private AudioClip _strengthenSFX;

    private DotComp _d1;
    private DotComp _d2;

    private bool _isInit = false;

    private LineRenderer _lr;

    /// <summary>
    /// Cleared when a stretch costs strength and set again only in the rest band, so one long pull
    /// costs one point, not one per frame.
    /// </summary>
    private bool _canPull = false;
    
    void Start()
    {
        _lr = GetComponent<LineRenderer>();
        _lr.sortingLayerName = "Bonds";
    }

    void Update()
    {
        // Nothing to measure until Init.
        if (_isInit == false)
            return;

        _lr.SetPosition(0, _d1.transform.position);
        _lr.SetPosition(1, _d2.transform.position);

        // Squared, e.g. dots 3 units apart give 9.
        var currentDist = (_d1.transform.position - _d2.transform.position).sqrMagnitude;

        if (currentDist > _optimalStretch)
        {
            //pull them closer
            _d1.PullDotTowards((_d1.transform.position + _d2.transform.position) * 0.5f);
            _d2.PullDotTowards((_d1.transform.position + _d2.transform.position) * 0.5f);

            if (currentDist > _maxStretch && _canPull == true)
            {
                //disonnect
                _canPull = false;
                _strength -= 1;
                if (_strength <= 0)
                {
                    _d1.DisconnectFrom(_d2, this);
                    _d2.DisconnectFrom(_d1, this);
                    SoundManager.Instance.PlaySFX(_breakSFX);
                    Destroy(gameObject);
                }
                else
                {
                    _lr.widthMultiplier = _strength * 0.1f;
                }
            }
        }
        else if (currentDist < _minStretch)
        {
            //push dots back
            _d1.PushDotAway((_d1.transform.position + _d2.transform.position) * 0.5f);
            _d2.PushDotAway((_d1.transform.position + _d2.transform.position) * 0.5f);
        }
        else
        {
            _canPull = true;
        }
    }

    public void Init(DotComp d1, DotComp d2)
    {
        _d1 = d1;
        _d2 = d2;
        _isInit = true;
        SoundManager.Instance.PlaySFX(_formSFX);
    }

    public void Strengthen(DotComp dot)
    {
        if (_strength < 5)
        {
            _strength += 1;
            _lr.widthMultiplier = _strength * 0.1f;

            var bubble = Instantiate(_bubblePrefab);

            // The bubble runs from the dot that took the energy to the bond's other end.
            if (dot == _d1)
            {
                StartCoroutine(BubbleBubblePop(bubble, _d1, _d2));
            }
            else
            {
                StartCoroutine(BubbleBubblePop(bubble, _d2, _d1));
            }
            
    
            SoundManager.Instance.PlaySFX(_strengthenSFX);
        }
    }

    public void Weaken()
    {
        if (_strength > 1)
        {
            _strength -= 1;
            _lr.widthMultiplier = _strength * 0.1f;
        }
    }

    /// <summary>
    /// Re-reads both ends each frame so the bubble tracks moving dots over one second, then
    /// destroys it.
    /// </summary>
    private IEnumerator BubbleBubblePop(GameObject bubble, DotComp start, DotComp end)
    {
        var elapseTime = 0f;
        const float popTime = 1;
        while (elapseTime < popTime)
        {
            bubble.transform.position = Vector3.Lerp(start.transform.position, end.transform.position, elapseTime / popTime);
            
            elapseTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        
        Destroy(bubble);
    }
}
