/*
 * Drives the arm animations of one entropy path segment and, on a path's last segment, reports
 * power to the entropy tower. Start caches the source component, which CheckConnection asks to
 * re-walk the network.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class ItemEntropyPath : MonoBehaviour
{
    public GameObject pathSource;

    [SerializeField] private int pathId;
    [SerializeField] private List<Transform> armsList = new List<Transform>();

    private ItemEntropySource itemEntropySource;
    public ItemEntropyTower entropyTower;
    public bool isEndofPath;

    // Start is called before the first frame update
    void Start()
    {
        if(pathSource != null){
            itemEntropySource = pathSource.GetComponent<ItemEntropySource>();
        }
    }

    /// <summary>
    /// On enable the arms are set open or closed to match the item's saved used state.
    /// </summary>
    private void OnEnable() {
        foreach (var item in armsList){
            if (gameObject.GetComponent<Item>().itemDatas.isUsed){
                item.GetComponent<Animator>().SetTrigger("openIt");
            }else{
                item.GetComponent<Animator>().SetTrigger("closeIt");
            }
        }
    }

    public void CheckConnection()
    {
        if(pathSource != null){
            itemEntropySource.CheckPath();
        }
    }

    public void ActiveStateAnim(bool b){
        foreach (var item in armsList){
            item.GetComponent<Animator>().SetBool("active", b);
        }      
        // Only the end segment reports, under its pathId, so the tower counts each path once.
        if(isEndofPath){entropyTower.UpdateActivePaths(pathId, b);}
    }
}
