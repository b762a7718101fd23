/*
 * Shows or hides a cursor graphic at once by alpha and moves it to the mouse position every frame.
 */
using UnityEngine;
using DG.Tweening;

public class PointerOutOfRange : MonoBehaviour
{
    [SerializeField] private CanvasGroup thisCanvasGroup;

    public void DisplayPointer(bool active){
        thisCanvasGroup.alpha = active ? 1 : 0;
    }

    // Update is called once per frame
    void Update()
    {
        transform.position = Input.mousePosition;
    }
}
