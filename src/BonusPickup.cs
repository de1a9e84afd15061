/*
 * Spins a pickup in place. When a Player-tagged collider touches it, the pickup hands its effect
 * to BonusManager and returns itself to the shared pool under the prefab given by Init.
 */
using UnityEngine;

public class BonusPickup : MonoBehaviour
{
    public BonusEffect bonusEffect;
    public float rotationSpeed = 100f;
    private GameObject _originalPrefab;

    public void Init(GameObject prefab)
    {
        _originalPrefab = prefab;
    }

    void Update()
    {
        transform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (BonusManager.Instance != null && bonusEffect != null)
            {
                BonusManager.Instance.ActivateBonus(bonusEffect);
                Debug.Log("бонус подобран");
            }

            // Without Init there is no pool key, and the object stays active after pickup.
            if (_originalPrefab != null)
            {
                SimpleObjectPool.Instance.ReturnToPool(_originalPrefab, gameObject);
            }
        }
    }
}
