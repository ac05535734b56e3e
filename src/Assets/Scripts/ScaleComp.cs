/*
 * Pulses the object's scale forever, starting from whatever scale it has: after waiting _waitTime
 * it tweens to the max scale over _scaleTime, then waits and tweens back to the min, each
 * completion starting the other step.
 */
using UnityEngine;

public class ScaleComp : MonoBehaviour
{
    [SerializeField]
    private Vector3 _minScale;
    
    [SerializeField]
    private Vector3 _maxScale;
    
    [SerializeField]
    private float _scaleTime;
    
    [SerializeField]
    private float _waitTime;

    [SerializeField]
    private LeanTweenType _tweenType;
    
    private void Start()
    {
        ScaleUp();
    }

    private void ScaleUp()
    {
        LeanTween.scale(gameObject, _maxScale, _scaleTime).
            setDelay(_waitTime).
            setEase(_tweenType).
            setOnComplete(() =>
            {
                ScaleDown();
            });
    }

    private void ScaleDown()
    {
        LeanTween.scale(gameObject, _minScale, _scaleTime).
            setDelay(_waitTime).
            setEase(_tweenType).
            setOnComplete(() =>
            {
                ScaleUp();
            });
    }
}
