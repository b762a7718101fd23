/*
 * Builds a particle beam between two points, ending it early at a shield when one is requested. It
 * moves the fire and impact effects and lights to the ends, fades the lights, plays a sound, and
 * destroys the object after five seconds.
 */
using DG.Tweening;
using UnityEngine;

public class Shot001 : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem ps = default;
    [SerializeField]
    private GameObject fireFx = default;
    [SerializeField]
    private GameObject impactFx = default;
    [SerializeField]
    private GameObject shieldFx = default;
    [SerializeField]
    private Light fireLight = default;
    [SerializeField]
    private Light impactLight = default;

    public void Fire(Vector3 posfrom, Vector3 posto, bool shield){

        Vector3 direction = posto - posfrom;
        // With a shield, the end point is pulled back 0.8 units toward the shooter. For example, a
        // shot from (0,0,0) to (0,0,10) ends at (0,0,9.2).
        Vector3 shielded = shield ? (posto - (Vector3.Normalize(direction) * .8f)) : posto;

        // The object is placed at the midpoint and turned along the shot. The box emitter,
        // stretched on z to the beam length, then spans from the shooter to the end point.
        gameObject.transform.position = posfrom + ((shielded - posfrom)/2);
        gameObject.transform.rotation = Quaternion.LookRotation(direction);

        var shape = ps.shape;
        shape.shapeType= ParticleSystemShapeType.Box;
        shape.scale = new Vector3(0.07f, .07f, Vector3.Distance(posfrom, shielded));

        fireFx.transform.position = posfrom;
        impactFx.transform.position = shielded;
        fireLight.transform.position = posfrom;
        impactLight.transform.position = shielded;

        shieldFx.SetActive(shield);

        fireFx.SetActive(true);
        impactFx.SetActive(true);
        fireLight.gameObject.SetActive(true);
        impactLight.gameObject.SetActive(true);

        fireLight.DOIntensity(0f, .2f).SetEase(Ease.InCubic);
        impactLight.DOIntensity(0f, .2f).SetEase(Ease.InCubic);

        ps.Play();

        Invoke(nameof(EndFire), 5f);
        
        if(AudioManager.Am != null)
            AudioManager.Am.PlayShot(0);
    }

    private void EndFire(){
        transform.GetChild(0).GetComponent<ParticleSystem>().Stop();
        Destroy(gameObject);
    }
}
