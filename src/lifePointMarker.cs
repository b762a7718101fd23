/*
 * Animates one life-point marker. StartBlinkAlert turns the dot pink and starts a looping fade-out
 * and fade-in, while StopBlinkAlert turns it steady grey. Both methods kill the shared seqBlink
 * first, so at most one blink runs per marker.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class LifePointMarker : MonoBehaviour
{
    public Image dot;
    public Image frame;
    private Sequence seqBlink;
    private float speedIn = 0.8f;
    private float speedOut = 0.5f;
    private bool blinkLoop = false;

    IEnumerator blink;

    public void StartBlinkAlert()
    {
        dot.color = new Color(1, 0.180f, 0.533f);

        blink = Fade();

        seqBlink.Kill();

        seqBlink = DOTween.Sequence();
        seqBlink
            .Append(dot.DOFade(0, speedIn).SetEase(Ease.InCubic))
            .Append(dot.DOFade(1, speedOut).SetEase(Ease.OutCubic)).SetLoops(-1);
    }


    public void StopBlinkAlert(bool isBlack)
    {
        seqBlink.Kill();

        dot.color = new Color(0.874f, 0.87f, 0.854f);
        // The blink may be killed mid-fade, so alpha is restored to full here.
        dot.DOFade(1, speedOut).SetEase(Ease.OutCubic);
    }

    IEnumerator Fade()
    {
        while (blinkLoop == true)
        {
            seqBlink.Kill();

            seqBlink = DOTween.Sequence();
            seqBlink
                .Append(dot.DOFade(0, speedIn).SetEase(Ease.InCubic))
                .Append(dot.DOFade(1, speedOut).SetEase(Ease.OutCubic)).SetLoops(0);

            yield return new WaitForSeconds(seqBlink.Duration(true) + 0.2f);
        }
    }


    public void SetColor(bool isBlack)
    {
        dot.color = new Color(0.874f, 0.87f, 0.854f);
        frame.color = new Color(0.874f, 0.87f, 0.854f);
    }
}
