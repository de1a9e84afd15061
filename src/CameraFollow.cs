/*
 * Keeps the camera at its starting offset from the target, moving it in LateUpdate so it follows
 * the target's position after all Update calls of that frame.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform target;
    private Vector3 _offset;

    void Start()
    {
        if (target != null)
        {
            _offset = transform.position - target.position; // Запоминаем изначальное смещение
        }
        else
        {
            Debug.LogError("Камера: не назначен объект Target!");
        }
    }

    void LateUpdate()
    {
        if (target != null)
        {
            transform.position = target.position + _offset;
        }
    }
}
