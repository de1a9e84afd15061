/*
 * Tracks survival time and the box count, shows them in the UI, and ends the round on the
 * player-death event. Collected boxes arrive through GameEvents.OnBoxCollected, and each box
 * gained or lost is also raised one at a time as its own event. The externally set multiplier
 * scales only gains. After the round ends, the timer and box handling stop, and RestartGame
 * reloads the active scene.
 */
using Boxes;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    [Header("Ссылки на UI")]
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI boxesText;
    public GameObject endGameScreen;
    public TextMeshProUGUI finalScoreText;

    public static GameManager Instance { get; private set; }

    private bool _isPlaying = true;
    private float _timeAlive = 0f;
    private int _boxesCollected = 0;
    private int _scoreMultiplier = 1;

    void Awake()
    {
        if (Instance == null) { Instance = this; }
        else { Destroy(gameObject); }
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable stops the static events from reaching this
    /// component while it is disabled.
    /// </summary>
    void OnEnable()
    {
        // Подписываемся на события
        GameEvents.OnBoxCollected += OnBoxCollected;
        GameEvents.OnPlayerDied += EndGame;
    }

    void OnDisable()
    {
        GameEvents.OnBoxCollected -= OnBoxCollected;
        GameEvents.OnPlayerDied -= EndGame;
    }

    void Start()
    {
        _scoreMultiplier = 1;
        _timeAlive = 0f;
        _isPlaying = true;
        _boxesCollected = 0;
        if (endGameScreen != null) endGameScreen.SetActive(false);
        // Time.timeScale is global and survives scene reloads, so a restarted round starts at
        // normal speed.
        Time.timeScale = 1f;
        UpdateUI();
    }

    void Update()
    {
        if (!_isPlaying) return;
        _timeAlive += Time.deltaTime;
        UpdateUI();
    }

    private void OnBoxCollected(BoxData boxData)
    {
        if (!_isPlaying) return;

        switch (boxData.effectType)
        {
            case BoxData.BoxEffectType.AddScore:
                // effectValue is truncated before scaling, so 2.7 with multiplier 2 adds 4 boxes.
                int pointsToAdd = (int)boxData.effectValue * _scoreMultiplier;
                for (int i = 0; i < pointsToAdd; i++)
                {
                    _boxesCollected++;
                    GameEvents.OnBoxAddedToTruck?.Invoke(); // Вызываем событие для добавления одной коробки
                }
                break;

            case BoxData.BoxEffectType.LoseScore:
                int pointsToLose = (int)boxData.effectValue;
                for (int i = 0; i < pointsToLose; i++)
                {
                    // Losses stop at zero: losing 5 with 3 boxes removes 3 and raises the lost
                    // event 3 times.
                    if (_boxesCollected > 0)
                    {
                        _boxesCollected--;
                        GameEvents.OnBoxLostFromTruck?.Invoke(); // Вызываем событие для удаления одной коробки
                    }
                }
                break;

            case BoxData.BoxEffectType.SpecialFurniture:
                Debug.Log("Собрана мебель!");
                break;
        }
        UpdateUI();
    }

    public void SetScoreMultiplier(int multiplier)
    {
        _scoreMultiplier = multiplier;
    }

    private void UpdateUI()
    {
        if (timerText != null)
        {
            // Splits seconds into minutes and seconds, e.g. 125.4 shows as 02:05.
            timerText.text = string.Format("Время: {0:00}:{1:00}",
                Mathf.FloorToInt(_timeAlive / 60),
                Mathf.FloorToInt(_timeAlive % 60));
        }
        if (boxesText != null)
        {
            boxesText.text = string.Format("Собрано: {0}", _boxesCollected);
        }
    }

    private void EndGame()
    {
        // The flag makes the end run once; after it, Update and OnBoxCollected return early.
        if (!_isPlaying) return;
        _isPlaying = false;
        if (endGameScreen != null) endGameScreen.SetActive(true);
        if (finalScoreText != null)
        {
            finalScoreText.text = string.Format("Вы собрали: {0} коробок!", _boxesCollected);
        }
    }

    public void RestartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
