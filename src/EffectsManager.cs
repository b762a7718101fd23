using UnityEngine;

namespace Managers
{
    /// <summary>
    /// Scene singleton reached through Em, next to GameManager. Effects go under GameManager's
    /// FxCont, never under the unit, which is destroyed right after.
    /// </summary>
    public class EffectsManager : MonoBehaviour
    {
        private static EffectsManager _em;
        public static EffectsManager Em => _em;

        [SerializeField] private GameObject pfDeathFx;
        [SerializeField] private float deathFxDuration = 3f;

        private void Awake()
        {
            if (_em != null && _em != this)
            {
                Destroy(gameObject);
                return;
            }

            _em = this;
        }

        public void SpawnDeathFx(Vector3 position)
        {
            GameObject fx = Instantiate(pfDeathFx, position, Quaternion.identity, GameManager.Gm.fxCont.transform);
            Destroy(fx, deathFxDuration);
        }
    }
}
