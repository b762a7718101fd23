/*
 * Holds a level's portals and content containers, and tweens the level's frame image between a
 * neutral and an active color.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class MapLevel : MonoBehaviour
{
    public string levelName;
    public GameObject[] portals;

    public Transform ItemCont;
    public Transform DoorsCont;
    public Transform ErrandsCont;
    public Transform EnnemyCont;
    public Transform ElementsCont;

    [SerializeField] Color frameColorNeutral;
    [SerializeField] Color frameColorActive;
    [SerializeField] Image frameImage;

    Tweener frameTweener;

    public void SetFrameActive(bool isActive)
    {
        // The running tween is killed first so the new 0.3 s fade starts from the current color
        // instead of competing with an older one.
        frameTweener.Kill();
        frameTweener = frameImage.DOColor(isActive ? frameColorActive : frameColorNeutral, 0.3f).SetEase(Ease.OutCubic);
    }
}
