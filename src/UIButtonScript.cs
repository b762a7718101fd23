/*
 * Plays the button hover sound when the pointer enters; a Button component is required.
 */
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIButtonScript : MonoBehaviour, IPointerEnterHandler
{
    public void OnPointerEnter(PointerEventData eventData) {
        AudioManager.Am.PlayButtonOver();
    }

}
