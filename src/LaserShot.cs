/*
 * Draws a short-lived laser line between a fire point and an impact point. It also plays a shot
 * sound and moves the impact effect and light to the target.
 */
using UnityEngine;

public class LaserShot : MonoBehaviour
{
    [SerializeField]
    private GameObject fireFx = default;
    [SerializeField]
    private GameObject impactFx = default;
    [SerializeField]
    private LineRenderer laser = default;
    [SerializeField]
    private Light fireLight = default;
    [SerializeField]
    private Light impactLight = default;

    private void Start() {
        // The whole shot destroys itself 1.5 seconds after Start, while InitShot hides the line
        // sooner, after 0.7 seconds.
        Destroy(gameObject, 1.5f);
    }

    public void InitShot(Vector3 firePoint, Vector3 impactPoint){
        AudioManager.Am.PlayShot(0);

        laser.SetPosition(0, firePoint);
        laser.SetPosition(1, impactPoint);
        impactFx.transform.position = impactPoint;
        impactLight.transform.position = impactPoint;
        Invoke("HideLine", .7f);
    }

    void HideLine(){
        laser.enabled = false;
    }
}
