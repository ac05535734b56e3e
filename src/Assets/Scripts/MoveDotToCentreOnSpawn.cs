/*
 * Draws a newly spawned object toward the camera's position on the z 0 plane. A dot gets eleven
 * frames of pulls through its velocity; an object without a DotComp is instead tweened there over
 * ten seconds and then starts its random wandering.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoveDotToCentreOnSpawn : MonoBehaviour
{
    [SerializeField]
    private RandomMoveComp _randMove;
    
    private Vector3 _tempCamPos;
    
    [SerializeField]
    private bool _isEnabled = true;

    private void Start()
    {
        if (_isEnabled)
            StartCoroutine(MoveTowards());
    }

    private IEnumerator MoveTowards()
    {
        var count = 0;
        var isDot = true;
        while (true)
        {
            _tempCamPos = Camera.main.transform.position;
            _tempCamPos.z = 0;
            
            // Without a DotComp, the camera position captured just above is the tween target.
            if (GetComponent<DotComp>() == null)
            {
                isDot = false;
                break;
            }
            GetComponent<DotComp>().PullDotTowards(_tempCamPos);
            yield return new WaitForEndOfFrame();
            count++;
            if (count > 10)
                break;
        }
        
        if (isDot == false)
            LeanTween.move(gameObject, _tempCamPos, 10).setEase(LeanTweenType.easeOutSine).setOnComplete(
                () =>
                {
                    if (_randMove != null)
                        _randMove.StartMove();
                });
    }
}
