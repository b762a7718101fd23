/*
 * Holds static events for aborting an action and for selecting a unit. Each raise method invokes
 * its event only when something has subscribed, so callers need no null check of their own.
 */
using UnityEngine;

public class EventManager : MonoBehaviour
{
    public delegate void GameobjectEvent(GameObject obj);
    public delegate void SimpleEvent();
    public delegate void UnitEvent(Unit obj);

    // définition de l'évenement
    public static event SimpleEvent OnAbordAction;
    public static void AbordAction(){
        if(OnAbordAction != null)
            OnAbordAction();
    }

    public static event UnitEvent OnSelectUnit;
    public static void SelectUnit(Unit unit){
        if(OnSelectUnit != null)
            OnSelectUnit(unit);
    }
}
