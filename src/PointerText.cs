/*
 * Animates a second cursor graphic that follows the mouse, with three looks chosen through
 * SetState: hidden, a pulsing dot, and a shown arrow. As in the other pointer, each property keeps
 * one tween handle, which is killed before its replacement starts.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.InputSystem;

public class PointerText : MonoBehaviour
{
    [Header("Refs")]
    [SerializeField] private CanvasGroup thisCanvasGroup;
    [SerializeField] private CanvasGroup dotCanvasGroup;
    [SerializeField] private CanvasGroup arrowCanvasGroup;
    [SerializeField] private RectTransform circleRect;
    [SerializeField] private CanvasGroup circleAlpha;
    
    private Tweener tweenerMain, tweenerDot, tweenerCircle, tweenerCircleAlpha, tweenerCircleScale, tweenerArrow;

    public enum DisplayStates { None, Looping, Waiting }

    public void SetState(DisplayStates state)
    {
        switch (state)
        {
            // Before the fade out, the circle's scale and alpha go back to 1 and the dot and arrow
            // go to 0, so the next look starts from that base.
            case DisplayStates.None:
                tweenerDot.Kill();
                tweenerDot = dotCanvasGroup.DOFade(0, 0.2f).SetEase(Ease.OutCubic);
                tweenerCircleScale.Kill();
                tweenerCircleScale = circleRect.DOScale(1f, 0.2f).SetEase(Ease.OutCubic);
                tweenerCircleAlpha.Kill();
                tweenerCircleAlpha = circleAlpha.DOFade(1, 0.2f).SetEase(Ease.OutCubic);
                tweenerArrow.Kill();
                tweenerArrow = arrowCanvasGroup.DOFade(0, 0.2f).SetEase(Ease.OutCubic);
                tweenerMain.Kill();
                tweenerMain = thisCanvasGroup.DOFade(0, 0.2f).SetEase(Ease.OutCubic);
                break;
            case DisplayStates.Looping:
                dotCanvasGroup.alpha = 0; //FORCE 0 ON INIT
                tweenerMain.Kill();
                tweenerMain = thisCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutCubic);

                tweenerDot.Kill();
                // A loop count of -1 repeats forever, and Yoyo plays the fade back and forth
                // between its start value and 1. The alpha forced to 0 above makes that start 0;
                // starting from an alpha of 1 the pulse would have no visible range. Only a later
                // Kill of this handle stops it.
                tweenerDot = dotCanvasGroup.DOFade(1, 0.3f).SetEase(Ease.InCubic).SetLoops(-1, LoopType.Yoyo);
                tweenerCircleScale.Kill();
                tweenerCircleScale = circleRect.DOScale(0.8f, 0.2f).SetEase(Ease.InCubic);
                tweenerCircleAlpha.Kill();
                tweenerCircleAlpha = circleAlpha.DOFade(0.8f, 0.2f).SetEase(Ease.InCubic);

                tweenerArrow.Kill();
                tweenerArrow = arrowCanvasGroup.DOFade(0, 0.2f).SetEase(Ease.OutCubic);
                break;
            // Waiting stops the pulse by killing the looping dot tween and fades the dot out. It
            // also shows the arrow, with the circle back at full size and alpha.
            case DisplayStates.Waiting:
                tweenerMain.Kill();
                tweenerMain = thisCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutCubic);

                tweenerDot.Kill();
                tweenerDot = dotCanvasGroup.DOFade(0, 0.2f).SetEase(Ease.OutCubic);
                tweenerCircleScale.Kill();
                tweenerCircleScale = circleRect.DOScale(1f, 0.2f).SetEase(Ease.InCubic);
                tweenerCircleAlpha.Kill();
                tweenerCircleAlpha = circleAlpha.DOFade(1, 0.2f).SetEase(Ease.InCubic);

                tweenerArrow.Kill();
                tweenerArrow = arrowCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.InCubic);
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        transform.position = Mouse.current.position.ReadValue();
    }
}
