using UnityEngine;
using DG.Tweening;

/// <summary>
/// Blinks the add plugin button while it is shown.
/// </summary>
public class BlinkAlert : MonoBehaviour
{
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private float speedIn = 0.8f;
    [SerializeField] private float speedOut = 0.5f;

    private Sequence seqBlink;

    /// <summary>
    /// Restarts the loop from full opacity; the previous sequence is killed so calls never stack.
    /// </summary>
    public void InitBlinkAlert()
    {
        seqBlink.Kill();
        canvasGroup.alpha = 1;

        seqBlink = DOTween.Sequence();
        seqBlink.Append(canvasGroup.DOFade(0, speedIn).SetEase(Ease.InCubic))
            .Append(canvasGroup.DOFade(1, speedOut).SetEase(Ease.OutCubic))
            .SetLoops(-1);
    }

    private void OnDisable()
    {
        // The button is hidden with SetActive(false), which ends the blink.
        seqBlink.Kill();
    }
}
