using UnityEngine;
using UnityEngine.Rendering;

public class CeilingVisibility : MonoBehaviour
{
    private Renderer _renderer;
    private Camera _cam;

    void Start()
    {
        _renderer = GetComponent<Renderer>();
        // Cached once; a camera tagged main later is not picked up.
        _cam = Camera.main;
    }

    void LateUpdate()
    {
        if (_cam == null || _renderer == null) return;

        // Если камера смотрит на комнату сверху вниз
        if (_cam.transform.position.y > this.transform.position.y)
        {
            // Ставим режим "Только тень"
            if (_renderer.shadowCastingMode != ShadowCastingMode.ShadowsOnly)
                _renderer.shadowCastingMode = ShadowCastingMode.ShadowsOnly;
        }
        else
        {
            // Возвращаем настройку "Вкл" для всех остальных углов обзора
            if (_renderer.shadowCastingMode != ShadowCastingMode.On)
                _renderer.shadowCastingMode = ShadowCastingMode.On;
        }
    }
}
