/*
 * Drives the custom pointer display, with one instance kept across scene loads. Each frame it
 * raycasts the UI under the mouse, sets cursorIsOverUi, and swaps between the Button and Default
 * displays depending on whether a hit object is tagged "Button" or "Input". While the mouse is
 * inside the screen it hides the system cursor. UpdateCursorDisplay is the only place here that
 * changes currentCursorType. It refuses changes while a dialog message is shown (unless the
 * request is Text) and once buttonClicked is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using DG.Tweening;

// Used to manage cursor assets.

public class PointersManager : MonoBehaviour
{
    public enum CursorType
    {
        Null, Default, Button, OutOfRange, MenuAction, Text
    }

    private static PointersManager _pm;
    public CursorType currentCursorType;
    [SerializeField] public OverActionMenu _overActionMenu;
    [SerializeField] private PointerNeutral pointerNeutral;
    public PointerText pointerText;
    public CursorMode cursorMode;
    private int currentFrame;
    private float frameTimer;

    public bool cursorIsOverUi;
    /// <summary>
    /// Created once in Start from the current EventSystem and reused every frame with the new mouse
    /// position.
    /// </summary>
    PointerEventData pointerEventData;
    List<RaycastResult> raycastResultsList;

    public bool buttonClicked;
    [SerializeField] private bool isButtonCursor;
    [SerializeField] private RectTransform thisRectTransform;

    #region properties
    
    public static PointersManager Pm
    {
        get
        {
            return _pm;
        }
    }

    #endregion

    #region core

    private void Awake()
    {
        if(_pm != null && _pm != this)
        {
            Destroy(this.gameObject);
        } else {
            _pm = this;
        }

        DontDestroyOnLoad(this.gameObject);
    }

    private void Start()
    {
        pointerEventData = new PointerEventData(EventSystem.current);
    }

    void Update()
    {
        // A press while the Button display is active records the click before this frame's
        // raycast. From then on UpdateCursorDisplay ignores every request until buttonClicked is
        // reset.
        if(currentCursorType == CursorType.Button){
            if(Mouse.current.leftButton.wasPressedThisFrame){
                buttonClicked = true;
                
                pointerNeutral.SetState(PointerNeutral.DisplayStates.ButtonClick);
            }
        }

        cursorIsOverUi = false;
        isButtonCursor = false;
        pointerEventData.position = Mouse.current.position.ReadValue();

        raycastResultsList = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerEventData, raycastResultsList);
        foreach (RaycastResult raycastResult in raycastResultsList)
        {
            // Any UI hit counts as over UI. The loop stops at the first button-tagged hit.
            cursorIsOverUi = true;

            if(raycastResult.gameObject.tag == "Button" || raycastResult.gameObject.tag == "Input"){
                isButtonCursor = true;
                break;
            }
        }

        // The display changes only on a switch between Button and non-Button. Text or MenuAction
        // is left as it is when the pointer is not over a button.
        if (isButtonCursor && currentCursorType != CursorType.Button){
            UpdateCursorDisplay(CursorType.Button);
        }
        else if (!isButtonCursor && currentCursorType == CursorType.Button){
            UpdateCursorDisplay(CursorType.Default);

        }
        

        // Inside the screen the system cursor is hidden in favour of the custom pointers. At the
        // edges and beyond it is shown again.
        if (MouseScreenCheck()){
            Cursor.visible = false;
        }
        else
        {
            Cursor.visible = true;
        }
    }

    #endregion

    public void UpdateCursorDisplay(CursorType cursorType)
    {
        if(
            (DialogboxManager.Dm != null
            && DialogboxManager.Dm.messageBoxIsOn)
            && cursorType != CursorType.Text
        ){
            return;
        }

        if (buttonClicked){
            return;
        }

        currentCursorType = cursorType;

        // The action menu is shown only for MenuAction. Every other type hides it when the menu is
        // set.
        if(currentCursorType == CursorType.MenuAction)
        {
            if (_overActionMenu != null)
            {
                _overActionMenu.DisplayMenu(true);
            }
        }
        else{
            if (_overActionMenu != null)
            {
                _overActionMenu.DisplayMenu(false);
            }
        }

        // Null, OutOfRange and MenuAction fall to default and hide both pointer graphics.
        switch (cursorType)
        {
            case CursorType.Default:
                pointerNeutral.SetState(PointerNeutral.DisplayStates.Default);
                pointerText.SetState(PointerText.DisplayStates.None);
                break;
            case CursorType.Button:
                pointerNeutral.SetState(PointerNeutral.DisplayStates.Button);
                pointerText.SetState(PointerText.DisplayStates.None);
                break;
            case CursorType.Text:
                pointerNeutral.SetState(PointerNeutral.DisplayStates.None);
                pointerText.SetState(PointerText.DisplayStates.Looping);
                break;
            default:
                pointerNeutral.SetState(PointerNeutral.DisplayStates.None);
                pointerText.SetState(PointerText.DisplayStates.None);
                break;
        }
    }

    /// <summary>
    /// The outermost pixel row and column also count as off screen. On a 1920-wide screen, x = 1919
    /// returns false.
    /// </summary>
    public bool MouseScreenCheck(){ // return false if mouse is off screen
        if (
            Mouse.current.position.ReadValue().x <= 0
            || Mouse.current.position.ReadValue().y <= 0
            || Mouse.current.position.ReadValue().x >= (Screen.width - 1)
            || Mouse.current.position.ReadValue().y >= (Screen.height - 1)
        )
        {
            return false;
        }
        
        return true;
    }
}
