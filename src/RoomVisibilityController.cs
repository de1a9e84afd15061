/*
 * Hides the walls on the camera's side of the room so the interior stays visible. Each LateUpdate
 * compares, on the horizontal plane, each wall's direction from the room centre with the camera's
 * direction. A wall hides when their dot product exceeds hideThreshold. The result is stored per
 * wall, and a pillar hides only when both walls it joins are hidden. Visibility works by toggling
 * renderers cached in Start.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Links a pillar to the two walls it sits between. Entries missing any of the three objects are
/// skipped.
/// </summary>
[System.Serializable]
public class PillarData
{
    public GameObject pillarObject;
    public GameObject connectedWall1;
    public GameObject connectedWall2;
}

public class RoomVisibilityController : MonoBehaviour
{
    [Header("Центр комнаты")]
    public Transform roomCenter;

    [Header("Стены (Просто перетащите 4 стены)")]
    public GameObject[] walls;

    [Header("Столбики")]
    public PillarData[] pillars;

    [Header("Настройки видимости")]
    [Range(-0.5f, 0.5f)]
    public float hideThreshold = 0.1f;

    private Camera _mainCamera;
    /// <summary>
    /// Rewritten each frame for every non-null wall before the pillars read it.
    /// </summary>
    private Dictionary<GameObject, bool> _wallHiddenStates = new Dictionary<GameObject, bool>();

    // Словарь, который хранит ссылки на рендереры объектов (оптимизация FPS)
    private Dictionary<GameObject, Renderer[]> _objectRenderers = new Dictionary<GameObject, Renderer[]>();

    void Start()
    {
        _mainCamera = Camera.main;

        // Кэшируем рендереры стен и столбов в момент старта игры
        foreach (var wall in walls) CacheRenderers(wall);
        foreach (var pillar in pillars) CacheRenderers(pillar.pillarObject);
    }

    private void CacheRenderers(GameObject obj)
    {
        if (obj != null && !_objectRenderers.ContainsKey(obj))
        {
            // Caches the renderers under the object at start, so renderers added later are never
            // toggled.
            _objectRenderers[obj] = obj.GetComponentsInChildren<Renderer>();
        }
    }

    void LateUpdate()
    {
        if (_mainCamera == null || roomCenter == null) return;

        Vector3 camPos = _mainCamera.transform.position;
        Vector3 camDirFlat = (camPos - roomCenter.position);
        // Dropping y means camera height does not change the result.
        camDirFlat.y = 0f;

        // --- ШАГ 1: Считаем видимость стен ---
        foreach (var wall in walls)
        {
            if (wall == null) continue;

            Vector3 wallCenter = GetRealCenter(wall);
            Vector3 wallDir = (wallCenter - roomCenter.position);
            wallDir.y = 0f;

            // A camera right in front of a wall gives 1, so the wall hides. The opposite wall
            // gives -1, so it stays shown.
            bool isHidden = Vector3.Dot(camDirFlat.normalized, wallDir.normalized) > hideThreshold;

            SetVisibility(wall, !isHidden);
            _wallHiddenStates[wall] = isHidden;

            // Draws a red or green line from the centre to each wall, visible in the Scene view.
            Debug.DrawLine(roomCenter.position, wallCenter, isHidden ? Color.red : Color.green);
        }

        // --- ШАГ 2: Считаем видимость столбиков ---
        foreach (var pillar in pillars)
        {
            if (pillar.pillarObject == null || pillar.connectedWall1 == null || pillar.connectedWall2 == null) continue;

            // A wall missing from the array has no entry and counts as shown, which keeps its
            // pillars visible.
            bool hideWall1 = _wallHiddenStates.ContainsKey(pillar.connectedWall1) && _wallHiddenStates[pillar.connectedWall1];
            bool hideWall2 = _wallHiddenStates.ContainsKey(pillar.connectedWall2) && _wallHiddenStates[pillar.connectedWall2];

            bool hidePillar = hideWall1 && hideWall2;
            SetVisibility(pillar.pillarObject, !hidePillar);
        }
    }

    // Мгновенное включение/выключение без перебора компонентов
    private void SetVisibility(GameObject obj, bool isVisible)
    {
        if (obj == null || !_objectRenderers.ContainsKey(obj)) return;

        Renderer[] rends = _objectRenderers[obj];
        for (int i = 0; i < rends.Length; i++)
        {
            // Only changes renderers whose state differs.
            if (rends[i].enabled != isVisible)
            {
                rends[i].enabled = isVisible;
            }
        }
    }

    private Vector3 GetRealCenter(GameObject obj)
    {
        // Uses the first renderer's bounds centre, since the object's pivot can lie elsewhere. It
        // falls back to the pivot when there is no renderer.
        Renderer r = obj.GetComponentInChildren<Renderer>();
        if (r != null) return r.bounds.center;
        return obj.transform.position;
    }
}
