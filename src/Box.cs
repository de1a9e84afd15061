using Boxes;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Box : MonoBehaviour
{
    public BoxData boxData;

    private Coroutine _lifetimeCoroutine;

    // Добавляем метод инициализации для корректной работы пула и таймера
    public void Init(BoxData data)
    {
        boxData = data;

        // Запускаем таймер жизни (например, 15 секунд)
        if (_lifetimeCoroutine != null)
        {
            // A pooled box may still have a lifetime timer from its previous use; restarting it
            // gives every spawn the full 15 seconds.
            StopCoroutine(_lifetimeCoroutine);
        }
        _lifetimeCoroutine = StartCoroutine(LifetimeRoutine());
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            // Отправляем событие
            if (boxData != null)
            {
                // Scoring listens to this event; the box itself only reports its data.
                GameEvents.OnBoxCollected?.Invoke(boxData);
            }

            // Забираем объект из игрового мира
            CollectAndReturn();
        }
    }

    private IEnumerator LifetimeRoutine()
    {
        yield return new WaitForSeconds(15f);
        // Uncaught boxes go back to the pool after 15 seconds.
        CollectAndReturn();
    }

    private void CollectAndReturn()
    {
        // Останавливаем таймер, чтобы не было двойного возврата в пул
        if (_lifetimeCoroutine != null)
        {
            StopCoroutine(_lifetimeCoroutine);
        }

        // Возвращаем коробку в пул через глобальный спавнер/менеджер
        if (boxData != null && boxData.boxPrefab != null)
        {
            // A box without data or prefab is neither pooled nor deactivated and stays in the
            // scene.
            SimpleObjectPool.Instance.ReturnToPool(boxData.boxPrefab, gameObject);
        }
    }
}
