using UnityEngine;

// Создаем абстрактный ScriptableObject класс
public abstract class BonusEffect : ScriptableObject
{
    /// <summary>
    /// BonusManager reads this once per activation to start its countdown.
    /// </summary>
    [Tooltip("Длительность бонуса в секундах")]
    public float duration = 10f;

    // Метод, который запускает эффект
    public abstract void Activate(GameObject player);

    // Метод, который завершает эффект
    public abstract void Deactivate(GameObject player);
}
