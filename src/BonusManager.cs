/*
 * Runs at most one timed bonus at once: ActivateBonus ends any current bonus, applies the new one
 * to the player found by tag in Start, and shows the icon and countdown. Update counts the timer
 * down each frame and calls DeactivateBonus at zero, which ends the effect and hides the UI. Start
 * must run before a bonus is activated, since the player reference comes from there.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BonusManager : MonoBehaviour
{
    public static BonusManager Instance { get; private set; } // Синглтон

    [Header("UI Элементы")]
    public Image bonusIcon;
    public TextMeshProUGUI bonusTimerText;

    private BonusEffect _activeBonus;
    private float _timer;
    private GameObject _player;
    /// <summary>
    /// While a bonus runs, the rounded remaining time is at least 1, so -1 never matches and forces
    /// the first text write.
    /// </summary>
    private int _lastDisplayedTime = -1;

    void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    void Start()
    {
        _player = GameObject.FindGameObjectWithTag("Player");
        bonusIcon.gameObject.SetActive(false);
        bonusTimerText.gameObject.SetActive(false);
    }

    void Update()
    {
        if (_activeBonus != null)
        {
            _timer -= Time.deltaTime;
            if (_timer <= 0) // Если время вышло
            {
                DeactivateBonus(); // Деактивируем бонус
            }
            else // Если время еще есть
            {
                // Округляем секунды вверх (чтобы показывать "10", а не "0" 10 секунд)
                int currentSeconds = Mathf.CeilToInt(_timer);

                // Записываем текст в интерфейс только в том случае, если секунда изменилась
                if (currentSeconds != _lastDisplayedTime)
                {
                    _lastDisplayedTime = currentSeconds;
                    bonusTimerText.text = currentSeconds.ToString();
                }
            }
        }
    }

    public void ActivateBonus(BonusEffect bonus)
    {
        if (_activeBonus != null)
        {
            // Ends the current bonus first so its Deactivate runs before the replacement's
            // Activate.
            DeactivateBonus();
        }

        _activeBonus = bonus;
        _timer = _activeBonus.duration;
        // Reset so the new bonus writes its text at once, even when its seconds match the last
        // shown value, e.g. a 10-second bonus replacing one still showing 10.
        _lastDisplayedTime = -1;
        _activeBonus.Activate(_player);

        bonusIcon.gameObject.SetActive(true);
        bonusTimerText.gameObject.SetActive(true);
    }

    private void DeactivateBonus()
    {
        if (_activeBonus != null && _player != null)
        {
            _activeBonus.Deactivate(_player);
        }

        _activeBonus = null;
        _timer = 0f;

        bonusIcon.gameObject.SetActive(false);
        bonusTimerText.gameObject.SetActive(false);
    }
}
