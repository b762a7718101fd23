/*
 * Drives the look of one action button through five visual states. SetZoomState stores the state,
 * kills the previous DOTween sequence and builds a new one that scales the button while fading its
 * CanvasGroup and outline together. Start snaps the button to the hidden INACTIVE state, and
 * callers move it between states afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class OverActionButton : MonoBehaviour
{
    public string label;
    public ZoomState zoomState = ZoomState.DISABLED;
    public ZoomState notOverState;

    CanvasGroup canvasGroup;
    public GameObject ico;
    public Image outline;
    Sequence zoomSeq;

    public UnitAction unitAction;

    public enum ZoomState
    {
        DISABLED,
        ENABLED,
        ACTIVE,
        INACTIVE,
        ALERT
    }

    /// <summary>
    /// Needs a CanvasGroup on the same object. SetZoomState reads canvasGroup, so it must not be
    /// called before Start has run.
    /// </summary>
    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        SetZoomState(ZoomState.INACTIVE);
    }

    public void SetZoomState(ZoomState s)
    {
        zoomState = s;
        // Killing the old sequence stops a half-finished transition from still scaling or fading
        // against the new one.
        zoomSeq.Kill();

        zoomSeq = DOTween.Sequence();
        switch (zoomState)
        {
            // Zero durations make hiding immediate: scale 0.8, with the button and outline fully
            // transparent.
            case ZoomState.INACTIVE:
                zoomSeq
                   .Append(transform.DOScale(0.8f, 0))
                   .Join(canvasGroup.DOFade(0, 0))
                   .Join(outline.DOFade(0, 0));
                break;
            case ZoomState.DISABLED:
                // Still visible at half opacity, but with the outline faded out.
                zoomSeq
                   .Append(transform.DOScale(0.8f, 0.2f).SetEase(Ease.OutCubic))
                   .Join(canvasGroup.DOFade(0.5f, 0.3f).SetEase(Ease.OutCubic))
                   .Join(outline.DOFade(0, 0.2f).SetEase(Ease.OutCubic));
                break;
            case ZoomState.ENABLED:
                // The outline color carries alpha 100/255 (about 0.39) while the joined DOFade
                // targets 0.4, so both tweens end on roughly the same faint outline.
                zoomSeq
                   .Append(transform.DOScale(0.8f, 0.2f).SetEase(Ease.OutCubic))
                   .Join(canvasGroup.DOFade(0.8f, 0.3f).SetEase(Ease.OutCubic))
                   .Join(outline.DOColor(new Color32(255, 255, 255, 100), 0.2f).SetEase(Ease.OutCubic))
                   .Join(outline.DOFade(0.4f, 0.2f).SetEase(Ease.OutCubic));
                break;
            case ZoomState.ACTIVE:
                // ACTIVE and ALERT both grow the button to 1.1. ALERT differs by a red-pink
                // outline and a button faded to half opacity.
                zoomSeq
                   .Append(transform.DOScale(1.1f, 0.2f).SetEase(Ease.OutCubic))
                   .Join(canvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutCubic))
                   .Join(outline.DOColor(new Color32(255, 255, 255, 100), 0.2f).SetEase(Ease.OutCubic))
                   .Join(outline.DOFade(1, 0.2f).SetEase(Ease.OutCubic));
                break;
            case ZoomState.ALERT:
                zoomSeq
                   .Append(transform.DOScale(1.1f, 0.2f).SetEase(Ease.OutCubic))
                   .Join(canvasGroup.DOFade(0.5f, 0.2f).SetEase(Ease.OutCubic))
                   .Join(outline.DOColor(new Color32(255, 46, 95, 100), 0.2f).SetEase(Ease.OutCubic))
                   .Join(outline.DOFade(1, 0.2f).SetEase(Ease.OutCubic));
                break;
        }


    }
}
