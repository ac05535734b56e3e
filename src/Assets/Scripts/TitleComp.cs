/*
 * Plays the opening: fades the title in over three seconds, shows the title ball and flies it to
 * the first dot, then activates that dot, opens its eye, registers it to start the level and fades
 * the title and ball out.
 */
using UnityEngine;

public class TitleComp : MonoBehaviour
{
    [SerializeField]
    private GameObject title;
    
    [SerializeField]
    private GameObject titleBall;

    [SerializeField]
    private DotComp firstDot;
    
    private void Start()
    {
        // Near-instant tweens hide both before the fade-in starts.
        LeanTween.alpha(title, 0, 0.01f);
        LeanTween.alpha(titleBall, 0, 0.01f);
        LeanTween.alpha(title, 1, 3f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(() =>
        {
            LeanTween.alpha(titleBall, 1, 0.5f).setEase(LeanTweenType.easeInOutCubic);
            LeanTween.move(titleBall, firstDot.transform.position, 5f).setEase(LeanTweenType.easeInCirc).setOnComplete(() =>
            {
                firstDot._isActive = true;
                firstDot.OpenEye();
                LevelMgr.Instance.RegisterDot(firstDot);
                LeanTween.alpha(title, 0, 1f).setEase(LeanTweenType.easeOutCubic);
                LeanTween.alpha(titleBall, 0, 0.2f).setEase(LeanTweenType.easeOutCubic);
            });
        });
    }
}
