/*
 * A bonus asset that doubles box gains while active: activation sets GameManager's multiplier to
 * 2, and deactivation sets it back to 1. The player argument is not used.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "X2Bonus", menuName = "Bonuses/x2 Bonus")]
public class X2Bonus : BonusEffect
{
    public override void Activate(GameObject player)
    {
        // Вызываем GameManager, чтобы установить множитель
        if (GameManager.Instance != null)
        {
            GameManager.Instance.SetScoreMultiplier(2);
        }
    }

    public override void Deactivate(GameObject player)
    {
        // Возвращаем множитель к 1
        if (GameManager.Instance != null)
        {
            GameManager.Instance.SetScoreMultiplier(1);

        }
    }
}
