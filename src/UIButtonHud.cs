/*
 * Animates a HUD button on hover: the background fills, the label and dot darken and the dot
 * slides sideways, and all of this reverses when the pointer leaves. The activated flag freezes
 * that state so hover events stop animating it; clicks toggle the flag unless autoOff is set, in
 * which case a click closes the button instead. A blinking dot can replace the static one until
 * the button is clicked or forced open, and Display fades the whole group in or out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIButtonHud : MonoBehaviour
{
    [Header("refs")]
    [SerializeField] GameObject dotBlink;
    [SerializeField] RectTransform dotBlinkRectTransform;
    [SerializeField] GameObject dot;
    [SerializeField] Image dotImage;
    [SerializeField] RectTransform dotRectTransform;
    [SerializeField] Image background;
    [SerializeField] Text label;
    [SerializeField] CanvasGroup thisCanvasGroup;

    [Header("settings")]
    [SerializeField] bool autoOff = false;
    [SerializeField] bool isRightOriented = false;
    [SerializeField] bool activated = false;

    Sequence animSeq;
    Tweener displayTween;

    private void Start(){
        // Overwrites the serialized component refs from dot and dotBlink, so both objects need a
        // RectTransform and dot needs an Image.
        dotBlinkRectTransform = dotBlink.GetComponent<RectTransform>();
        dotRectTransform = dot.GetComponent<RectTransform>();
        dotImage = dot.GetComponent<Image>();
    }

    public void CustomPointerEnter() {
        // Once activated, hover leaves the opened look in place.
        if(!activated)
        {
            AnimOn();
            AudioManager.Am.PlayButtonOver();
        }
    }

    public void CustomPointerExit() {
        if(!activated)
        {
            AnimOff();
            AudioManager.Am.PlayButtonOver();
        }

    }

    public void ForceClose()
    {
        AnimOff();
        activated = false;
    }

    public void ForceOpen()
    {
        AnimOn();
        activated = true;
        if (dotBlink.activeSelf)
        {
            dotBlink.SetActive(false);
        }
    }

    public void CustomPointerclick()
    {
        if(autoOff)
        {
            AnimOff();
        }
        else
        {
            // Toggling doesn't animate; the button stays as hover left it until a later pointer
            // exit or ForceClose.
            activated = !activated;
        }
        if (dotBlink.activeSelf)
        {
            dotBlink.SetActive(false);
        }
    }

    public void Display(bool display)
    {
        displayTween.Kill();
        if (display)
        {
            // Showing waits 0.4s before a 0.3s fade, while hiding takes 0.1s at once;
            // interactivity switches immediately either way.
            displayTween = thisCanvasGroup.DOFade(1, 0.3f).SetEase(Ease.OutCubic).SetDelay(0.4f);
            thisCanvasGroup.interactable = true;
            thisCanvasGroup.blocksRaycasts = true;
        }
        else
        {
            displayTween = thisCanvasGroup.DOFade(0, 0.1f).SetEase(Ease.OutCubic);
            thisCanvasGroup.interactable = false;
            thisCanvasGroup.blocksRaycasts = false;
        }
    }

    public void SetBlink(bool ison = true)
    {
        dotBlink.SetActive(ison);
        dot.SetActive(!ison);
    }

    void AnimOn()
    {
        animSeq.Kill();
        animSeq = DOTween.Sequence();
        float t = 0.3f;

        // Right-oriented buttons slide the dot 5 units left, all others 5 units right.
        float offSetX = isRightOriented? -5 : 5;
        animSeq.Append(background.DOFillAmount(1, t).SetEase(Ease.OutCubic));

        animSeq.Join(label.DOColor(new Color(0.12f, 0.12f, 0.12f), t).SetEase(Ease.OutCubic));
        animSeq.Join(dotImage.DOColor(new Color(0.12f, 0.12f, 0.12f), t).SetEase(Ease.OutCubic));

        animSeq.Join(dotRectTransform.DOAnchorPos(new Vector2(offSetX, 0), t).SetEase(Ease.OutCubic));
        animSeq.Join(dotBlinkRectTransform.DOAnchorPos(new Vector2(offSetX, 0), t).SetEase(Ease.OutCubic));

        // After the 0.3s fill, a quick dip to 0.9 and back to 1 gives a small bounce.
        animSeq.Append(background.DOFillAmount(0.9f, 0.01f).SetEase(Ease.InCubic));
        animSeq.Append(background.DOFillAmount(1, 0.03f).SetEase(Ease.OutCubic));

    }

    void AnimOff()
    {
        animSeq.Kill();
        animSeq = DOTween.Sequence();
        float t = 0.3f;
        float offSetX = 0;
        animSeq.Append(background.DOFillAmount(0, t).SetEase(Ease.InOutBack));

        animSeq.Join(label.DOColor(new Color(0.87f, 0.87f, 0.87f), t).SetEase(Ease.OutCubic));
        animSeq.Join(dotImage.DOColor(new Color(0.87f, 0.87f, 0.87f), t).SetEase(Ease.OutCubic));

        animSeq.Join(dotRectTransform.DOAnchorPos(new Vector2(offSetX, 0), t).SetEase(Ease.OutCubic));
        animSeq.Join(dotBlinkRectTransform.DOAnchorPos(new Vector2(offSetX, 0), t).SetEase(Ease.OutCubic));
    }
}
