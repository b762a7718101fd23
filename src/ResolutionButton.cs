/*
 * A clickable resolution choice. SetUp stores a Resolution and labels it, so width 1920 and height
 * 1080 read "1920 x 1080". A click marks this button in its group and switches the screen to that
 * size in fullscreen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ResolutionButton : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private Text label;
    [SerializeField] private Resolution resolution;
    [SerializeField] private CanvasGroup activeIcon;
    [SerializeField] private bool isSelected;
    public int thisId;
    public RadioSelectorGroup radioSelectorGroup;

    /// <summary>
    /// This function sets the information of the button
    /// </summary>
    public void SetUp(Resolution res)
    {
        resolution = res;

        label.text = resolution.width.ToString() + " x " + resolution.height.ToString();
    }

    public void SetSelected(bool selected)
    {
        activeIcon.alpha = selected ? 1 : 0;
    }

    /// <summary>
    /// radioSelectorGroup must be set before any click; PrefsMenu assigns it when it spawns the
    /// button.
    /// </summary>
    public void ApplyResolition()
    {
        radioSelectorGroup.SetSelected(thisId);
        Screen.SetResolution(resolution.width, resolution.height, true);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        ApplyResolition();
    }
}
