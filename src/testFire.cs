/*
 * Spawns the shot prefab and fires it from one transform toward another, with or without a shield.
 * The prefab must carry a Shot001 component.
 */
using UnityEngine;

public class testFire : MonoBehaviour
{
    public Transform transformFrom;
    public Transform transformTo;
    public GameObject shootPrefab;

    public void CallFire(){
        GameObject go = Instantiate(shootPrefab);
        go.GetComponent<Shot001>().Fire(transformFrom.position, transformTo.position, false);
    }

    public void CallFireWithShield(){
        GameObject go = Instantiate(shootPrefab);
        go.GetComponent<Shot001>().Fire(transformFrom.position, transformTo.position, true);
    }
}
