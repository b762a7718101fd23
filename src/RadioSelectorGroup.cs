/*
 * Shows the active icon only on registered buttons whose thisId equals the given id; with no
 * match, every icon is hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class RadioSelectorGroup : MonoBehaviour
{
    public List<ResolutionButton> resolutionButtons = new List<ResolutionButton>();

    public void SetSelected(int id)
    {
        foreach (ResolutionButton btn in resolutionButtons)
        {
            btn.SetSelected(btn.thisId == id);
        }
    }
}
