/*
 * A trigger volume that reacts when a player unit enters it, either by showing a board title or by
 * running the trigger named by its label. It can also remove every trigger that shares that label.
 * While a tile is assigned, it follows that tile's position.
 */
using UnityEngine;

public class EventTrigger : MonoBehaviour
{
    [SerializeField]
    private bool isUnique = true;
    [SerializeField]
    private bool isBoardTitle = default;
    [SerializeField]
    private string eventLabel = default;

    public Tile tile;
    public string itemId;
    public Vector3 desiredPosition;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, 0.5f);
    }

    private void Awake() {
        desiredPosition = transform.position;
    }

    /// <summary>
    /// Moves only when the tile has shifted away from the cached position, which Awake first sets
    /// to the trigger's own spot.
    /// </summary>
    private void LateUpdate(){
        if(tile != null && tile.transform.position != desiredPosition){
            desiredPosition = tile.transform.position;
            transform.position = desiredPosition;
        }
    }

    private void OnTriggerEnter(Collider other) {
        // Only colliders whose Unit is a value in the player dictionary fire the trigger, and all
        // others are ignored.
        if(TeamManager.Tm.unitDictPlayer.ContainsValue(other.gameObject.GetComponent<Unit>())){
            if(isBoardTitle){
                DialogboxManager.Dm.DisplayTitle(eventLabel);
            } else {
                TriggerManager.Tm.ExecuteTrigger(eventLabel);
            }

            if(isUnique){
                DetroyAllInstance(eventLabel);
            }
        }
    }

    /// <summary>
    /// Destroys every child of the trigger container that carries this label, including this
    /// trigger itself.
    /// </summary>
    private void DetroyAllInstance(string label){
        foreach (Transform child in GameManager.Gm.triggerCont.transform)
        {
            if(child.GetComponent<EventTrigger>().eventLabel == label){
                Destroy(child.gameObject);
            }
        }
    }
}
