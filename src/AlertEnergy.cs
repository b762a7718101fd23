/*
 * Blinks a canvas group endlessly while enabled, fading in for speedIn seconds and out for
 * speedOut.
 */
using UnityEngine;
using DG.Tweening;

public class AlertEnergy : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup;

    private Sequence seq;

    [SerializeField]
    private float speedIn = 0.1f;
    [SerializeField]
    private float speedOut = 0.3f;

    private void OnEnable()
    {
        seq = DOTween.Sequence();

        // SetLoops(-1) repeats forever, so with the defaults each blink lasts 0.1 + 0.3 = 0.4 s;
        // only OnDisable ends it.
        seq.Append(canvasGroup.DOFade(1, speedIn).SetEase(Ease.InCubic))
            .Append(canvasGroup.DOFade(0, speedOut).SetEase(Ease.OutCubic))
            .SetLoops(-1);
    }

    private void OnDisable()
    {
        // Killing here lets the next OnEnable build a fresh sequence instead of stacking a second
        // loop on the group.
        seq.Kill();
    }
}
