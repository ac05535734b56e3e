/*
 * Runs the level: it keeps the registered dots, springs the camera and those dots toward a target
 * height, spawns dots and energy, and settles bond breaks. The target rises per registered dot and
 * falls per lost one. On a break it floods the two sides into groups, keeps the larger and
 * deactivates the rest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// Singleton class to manage everything else
public class LevelMgr : MonoBehaviour
{
    [SerializeField]
    private Camera _camera;

    [SerializeField]
    private GameObject _dotPrefab;

    [SerializeField]
    private GameObject _energyPrefab;

    [SerializeField]
    private float _dotSpawnIntervals;
    
    [SerializeField]
    private float _energySpawnIntervals;

    [SerializeField]
    private float _riseSpeed;

    [SerializeField]
    private GameObject[] _spawner;
    
    [SerializeField]
    private AudioClip _bgm;
    
    [SerializeField]
    private AudioClip _victory;

    [SerializeField]
    private GameObject _blocker;
    
    /// <summary>
    /// The first Awake claims it; later copies destroy themselves.
    /// </summary>
    public static LevelMgr Instance = null;

    public List<DotComp> _dotList;

    private float _riseTo;

    private Vector3 _tempCamPos;

    /// <summary>
    /// Set for a dot spawn and its 10-second cooldown; energy spawns also wait on it.
    /// </summary>
    private bool isSpawning = false; 
    
    private Vector3 _velocity = Vector3.zero;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        _dotList = new List<DotComp>();
        _riseTo = _camera.gameObject.transform.position.y;
        LeanTween.alpha(_blocker, 0, 1).setEase(LeanTweenType.easeOutSine);
    }
    
    void Update()
    {
        // Spring toward _riseTo: the gap adds to velocity each frame and velocity is damped to
        // 80%, e.g. a gap of 3 adds 3.
        var newVelocity = _riseTo - _camera.gameObject.transform.position.y;
        _velocity.y += newVelocity;
        
        // The camera stops at y 75, while dots keep rising at 60% of its rate.
        if (_camera.transform.position.y < 75)
        {
            _camera.transform.position += _velocity * _riseSpeed * Time.deltaTime;
        }

        foreach (var n in _dotList)
        {
            n.gameObject.transform.position += _velocity * _riseSpeed * 0.6f * Time.deltaTime;
        }
        _velocity *= 0.8f;
        // Spawning rolls only while nearly still with two or more dots: one in three per frame for
        // a dot, one in five for energy.
        if (_velocity.magnitude < 0.1f && _dotList.Count > 1)
        {
            if (Random.Range(0, 3) == 0 && isSpawning == false)
            {
                StartCoroutine(SpawnDots());
            }

            if (Random.Range(0, 5) == 0 && isSpawning == false)
            {
                StartCoroutine(SpawnEnergy());
            }
        }
    }

    private IEnumerator SpawnEnergy()
    {
        yield return new WaitForSeconds(Random.Range(1.0f, 3.0f));
        var tempPos = _spawner[Random.Range(0, _spawner.Length)].transform.position;
        tempPos.z = 0;
        Instantiate(_energyPrefab, tempPos, Quaternion.identity);
    }

    private IEnumerator SpawnDots() 
    {
        isSpawning = true;
        yield return new WaitForSeconds(Random.Range(1.0f, 3.0f));
        var tempPos = _spawner[Random.Range(0, _spawner.Length)].transform.position;
        tempPos.z = 0;
        var dot = Instantiate(_dotPrefab, tempPos, Quaternion.identity);
        dot.GetComponent<DotComp>()._isVampire = Random.Range(0, 3) == 0;
        yield return new WaitForSeconds(10);
        isSpawning = false;
    }
    
    public void AddVerticalVelocity(float v)
    {
        _riseTo += v;
    }

    /// <summary>
    /// The first dot adds 3 and starts the music; later ones add _dotSpawnIntervals.
    /// </summary>
    public void RegisterDot(DotComp dot)
    {
        _dotList.Add(dot);
        if (_dotList.Count == 1)
        {
            _riseTo += 3;
            SoundManager.Instance.PlayBGM(_bgm);
        }
        else
        {
            _riseTo += _dotSpawnIntervals;
        }

        Debug.Log("registering: " + _riseTo);
    }

    /// <summary>
    /// d1 and d2 are the ends of a broken bond. If either group is empty the sides still connect
    /// elsewhere; otherwise the larger wins and ties go to group 1, e.g. 4 vs 2 keeps group 1.
    /// </summary>
    public void BreakBond(DotComp d1, DotComp d2)
    {
        d1.SetGroup(1);
        d2.SetGroup(2);

        var group1 = 0;
        var group2 = 0;

        foreach (var d in _dotList)
        {
            if (d._group == 1)
                group1++;
            if (d._group == 2)
                group2++;
        }

        Debug.Log(group1 + " vs " + group2);
        var winningGroup = 1;

        if (group2 == 0 || group1 == 0)
        {
            winningGroup = 0;
            Debug.Log("Still connected");
        }
        else if (group1 > group2)
        {
            Debug.Log("g1");
        }
        else if (group2 > group1)
        {
            winningGroup = 2;
            Debug.Log("g2");
        }
        else
        {
            Debug.Log("draw so g1");
        }

        // Each dot outside the winner, unassigned ones included, is deactivated and lowers the
        // target; inactive dots are then removed back to front so indices stay valid.
        if (winningGroup != 0)
        {
            foreach (var d in _dotList)
            {
                if (d._group != winningGroup)
                {
                    d.ResetGroup();
                    d.Deactivate();
                    _riseTo -= _dotSpawnIntervals;
                }
            }

            for (var i = _dotList.Count - 1; i >= 0; i--)
            {
                if (!_dotList[i]._isActive)
                {
                    _dotList.RemoveAt(i);
                }
            }
        }

        // Groups are cleared in every case so the next check starts fresh.
        foreach (var d in _dotList)
        {
            d.ResetGroup();
        }
    }

    public void Ascend()
    {
        foreach (var d in _dotList)
        {
            d.Ascend();
        }
        
        LeanTween.alpha(_blocker, 1, 1).setEase(LeanTweenType.easeInSine).setDelay(2);
        
    }
}
