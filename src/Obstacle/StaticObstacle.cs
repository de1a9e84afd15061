/*
 * A pooled obstacle that hands itself back to the pool, under the prefab it was taken for, once it
 * is despawnDistance behind the player.
 */
using UnityEngine;

namespace Obstacle
{
    public class StaticObstacle : MonoBehaviour
    {
        public float despawnDistance = 20f; 
        private Transform _player;
        private GameObject _originalPrefab;

        public void Init(Transform player, GameObject prefab)
        {
            _player = player;
            _originalPrefab = prefab;
        }

        private void Update()
        {
            // With the player at z=100, it returns once its z drops below 80. Before Init it never
            // returns.
            if (_player != null && transform.position.z < _player.position.z - despawnDistance)
            {
                SimpleObjectPool.Instance.ReturnToPool(_originalPrefab, gameObject);
            }
        }
    }
}
