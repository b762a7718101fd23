/*
 * Each frame, retweens this rect to 2 wide and to the referenced text's preferred height, so the
 * line tracks the text as it grows.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LiseretText : MonoBehaviour
{

    [SerializeField] Text textRef;
    [SerializeField] RectTransform rectTransform;

    Tweener tweener;

    void Awake()
    {
        rectTransform = gameObject.GetComponent<RectTransform>();
    }

    void Update()
    {
        tweener.Kill();
        tweener = rectTransform.DOSizeDelta(new Vector2(2, textRef.preferredHeight), 0.05f, false).SetEase(Ease.OutBack);

    }

}
