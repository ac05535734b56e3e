/*
 * Wanders the object endlessly around the local position it had when StartMove ran: each hop picks
 * a random x and y offset (z stays zero) within the min and max ranges and tweens there over a
 * random time, then picks again.
 */
using UnityEngine;

public class RandomMoveComp : MonoBehaviour
{
    [SerializeField]
    private Vector3 _min;
    
    [SerializeField]
    private Vector3 _max;

    [SerializeField]
    private float _minTime;
    
    [SerializeField]
    private float _maxtime;

    private Vector3 _randPos;
    private Vector3 _oriPos;

    [SerializeField]
    private bool _onStart = true;

    public void Start()
    {
        if (_onStart == true)
            StartMove();
    }

    public void StartMove()
    {
        _oriPos = transform.localPosition;
        NewMove();
    }

    private void NewMove()
    {
        _randPos.x = Random.Range(_min.x, _max.x);
        _randPos.y = Random.Range(_min.y, _max.y);

        LeanTween.moveLocal(gameObject, _randPos + _oriPos, Random.Range(_minTime, _maxtime)).
            setEase(LeanTweenType.easeOutSine).
            setOnComplete(() => { NewMove(); });
    }
}
