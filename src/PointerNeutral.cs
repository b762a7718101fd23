/*
 * Drives a cursor graphic that follows the mouse and animates between hidden, default,
 * button-hover and click looks. Callers pick a look through SetState, which replaces each part's
 * running DOTween tween with a new one toward that look's targets. The click look is brief: when
 * its circle scale tween ends, ResetPostButton clears the click flag on PointersManager.Pm and
 * asks it to redraw the current cursor type.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.InputSystem;

public class PointerNeutral : MonoBehaviour
{
    [Header("Refs")]
    [SerializeField] private CanvasGroup thisCanvasGroup;
    [SerializeField] private CanvasGroup dotCanvasGroup;
    [SerializeField] private RectTransform circleRect;
    [SerializeField] private CanvasGroup circleAlpha;
    [SerializeField] private RectTransform arrow1Rect;
    [SerializeField] private RectTransform arrow2Rect;
    [SerializeField] private RectTransform arrow3Rect;

    /// <summary>
    /// One handle per animated property, so SetState can kill the tween it started last time before
    /// it starts the next.
    /// </summary>
    private Tweener tweenerMain, tweenerDot, tweenerCircle, tweenerCircleAlpha, tweenerCircleScale, tweenerArrow1, tweenerArrow2, tweenerArrow3;

    public enum DisplayStates { None, Default, Button, ButtonClick }

    /// <summary>
    /// Each case kills the old tween before assigning a new one; without the kill the old tween
    /// would keep running and fight the new one over the same alpha, scale or position. None only
    /// fades the whole group out and leaves the parts where they were.
    /// </summary>
    public void SetState(DisplayStates state)
    {
        switch (state)
        {
            case DisplayStates.None:
                tweenerMain.Kill();
                tweenerMain = thisCanvasGroup.DOFade(0, 0.2f).SetEase(Ease.OutCubic);
                break;
            case DisplayStates.Default:
                tweenerMain.Kill();
                tweenerMain = thisCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutCubic);

                tweenerDot.Kill();
                tweenerDot = dotCanvasGroup.DOFade(1, 0.3f).SetEase(Ease.OutCubic);
                tweenerCircleScale.Kill();
                tweenerCircleScale = circleRect.DOScale(1f, 0.3f).SetEase(Ease.OutCubic);
                tweenerCircleAlpha.Kill();
                tweenerCircleAlpha = circleAlpha.DOFade(1, 0.3f).SetEase(Ease.OutCubic);

                tweenerArrow1.Kill();
                tweenerArrow1 = arrow1Rect.DOLocalMoveY(12, 0.3f).SetEase(Ease.OutCubic);
                tweenerArrow2.Kill();
                tweenerArrow2 = arrow2Rect.DOLocalMoveY(12, 0.3f).SetEase(Ease.OutCubic);
                tweenerArrow3.Kill();
                tweenerArrow3 = arrow3Rect.DOLocalMoveY(12, 0.3f).SetEase(Ease.OutCubic);

                break;
            // Hover look: the dot fades out, the circle grows to 1.2 and dims to 0.7, and the
            // arrows rise from the resting local Y of 12 to 16, all over 0.2 s.
            case DisplayStates.Button:
                tweenerMain.Kill();
                tweenerMain = thisCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutCubic);

                tweenerDot.Kill();
                tweenerDot = dotCanvasGroup.DOFade(0, 0.2f).SetEase(Ease.InCubic);
                tweenerCircleScale.Kill();
                tweenerCircleScale = circleRect.DOScale(1.2f, 0.2f).SetEase(Ease.InCubic);
                tweenerCircleAlpha.Kill();
                tweenerCircleAlpha = circleAlpha.DOFade(0.7f, 0.2f).SetEase(Ease.InCubic);

                tweenerArrow1.Kill();
                tweenerArrow1 = arrow1Rect.DOLocalMoveY(16, 0.2f).SetEase(Ease.InCubic);
                tweenerArrow2.Kill();
                tweenerArrow2 = arrow2Rect.DOLocalMoveY(16, 0.2f).SetEase(Ease.InCubic);
                tweenerArrow3.Kill();
                tweenerArrow3 = arrow3Rect.DOLocalMoveY(16, 0.2f).SetEase(Ease.InCubic);

                break;
            // Click leaves the main and dot fades alone. Over 0.1 s it shrinks the circle to 0.8
            // and returns the arrows to 12.
            case DisplayStates.ButtonClick:
                tweenerCircleScale.Kill();
                // Only this tween carries the completion callback. If another SetState kills it
                // within its 0.1 s, ResetPostButton does not run and the click flag stays set.
                tweenerCircleScale = circleRect.DOScale(0.8f, 0.1f).SetEase(Ease.OutCubic).OnComplete(ResetPostButton);
                tweenerCircleAlpha.Kill();
                tweenerCircleAlpha = circleAlpha.DOFade(0.8f, 0.1f).SetEase(Ease.OutCubic);

                tweenerArrow1.Kill();
                tweenerArrow1 = arrow1Rect.DOLocalMoveY(12, 0.1f).SetEase(Ease.OutCubic);
                tweenerArrow2.Kill();
                tweenerArrow2 = arrow2Rect.DOLocalMoveY(12, 0.1f).SetEase(Ease.OutCubic);
                tweenerArrow3.Kill();
                tweenerArrow3 = arrow3Rect.DOLocalMoveY(12, 0.1f).SetEase(Ease.OutCubic);
                break;
        }
    }

    private void ResetPostButton()
    {
        PointersManager.Pm.buttonClicked = false;
        PointersManager.Pm.UpdateCursorDisplay(PointersManager.Pm.currentCursorType);
    }

    // Update is called once per frame
    void Update()
    {
        // Copies the pointer's screen position from the Input System each frame, with no
        // smoothing.
        transform.position = Mouse.current.position.ReadValue();
    }
}
