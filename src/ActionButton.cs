/*
 * Drives one action button in the UI. Hovering scales the button up, brightens its two resource
 * backgrounds and, after a half-second dwell, fades its label in; leaving reverses all three.
 * Clicking the button of the action that GameManager currently holds aborts that action through
 * EventManager. Clicking a disabled button logs the action and may queue a dialog message.
 * isDisabled and IsSelected are set from outside and decide whether the backgrounds may brighten
 * or dim.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ActionButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	public Image background;
	public Image icon;
	public Text label;
	public Image border;
	public string actionType;

	public UnitAction unitAction;

	public bool isDisabled;
    private bool isSelected;

    private bool isOver;

    public Text mText;
    public Text eText;
    public Image mBackground;
    public Image eBackground;
    public Text keyText;

    public bool IsSelected { get => isSelected; set => isSelected = value; }

    private bool labelOn;
    private IEnumerator fadeLabelCoroutine;

    /// <summary>
    /// Checks every 0.5 s and shows the label only if the pointer is still over. Each enter stops
    /// the previous loop and starts a new one, which stops once the label is shown.
    /// </summary>
    IEnumerator DisplayLabel()
    {
        while(!labelOn)
        {
            yield return new WaitForSeconds(0.5f);

            if(isOver)
            {
                label.DOFade(1f, 0.3f).SetEase(Ease.OutCubic);
                labelOn = true;
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isOver = true;

        EnableRessBg();
        transform.DOScale(1.1f, 0.3f).SetEase(Ease.OutCubic);

        // Stopping the previous loop before starting a new one keeps a single check running, so a
        // fast exit and re-enter cannot leave a second loop fading the label on an older schedule.
        if (fadeLabelCoroutine != null) StopCoroutine(fadeLabelCoroutine);
        fadeLabelCoroutine = DisplayLabel();
        StartCoroutine(fadeLabelCoroutine);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isOver = false;
        
        DisableRessBg();
        transform.DOScale(1f, 0.3f).SetEase(Ease.OutCubic);
        // Exit does not stop the loop; it keeps waiting with isOver false until the next enter
        // replaces it.
        if (labelOn)
        {
            label.DOFade(0f, 0.3f).SetEase(Ease.OutCubic);
            labelOn = false;
        }
    }

	public void OnPointerClick (PointerEventData eventData)
	{
		// An enabled click only acts when this button's action is the one in progress, and then
		// aborts it; any other enabled click does nothing here.
		if(!isDisabled)
		{
			if(GameManager.Gm.currentUnitAction == unitAction)
				EventManager.AbordAction();
		}
        else
            AlertMessage();
	}

    /// <summary>
    /// Brings both resource backgrounds to full opacity, unless the button is disabled.
    /// </summary>
    public void EnableRessBg()
    {
        if(!isDisabled)
        {
            Color col = mBackground.color;
            col.a = 1f;
            mBackground.color = col;
            col = eBackground.color;
            col.a = 1f;
            eBackground.color = col;
        }
    }
    
    /// <summary>
    /// Dims both backgrounds to 5% opacity, but a selected button keeps whatever opacity it has.
    /// </summary>
    public void DisableRessBg()
    {
        if(!isSelected)
        {
            Color col = mBackground.color;
            col.a = 0.05f;
            mBackground.color = col;
            col = eBackground.color;
            col.a = 0.05f;
            eBackground.color = col;
        }
    }

    public void OnDisable()
    {
    }

    private void AlertMessage()
    {
        Debug.Log("AlertMessage : " + unitAction.actionType.ToString());
        // Only Convert queues a dialog message; other action types are only logged.
        if(unitAction.actionType == UnitAction.ActionType.Convert)
        {
            DialogboxManager.Dm.AddMessageStack(new string[] { "113" });
        }
    }
}
