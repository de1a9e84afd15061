/*
 * Orbits the camera around a look-at point in the room, driven either by touch (one-finger drag
 * rotates and raises or lowers the point, two-finger pinch zooms and two-finger drag pans) or by
 * mouse (left drag, right drag, scroll wheel). Input only changes the private target fields. Each
 * LateUpdate then eases the public current values toward those targets with SmoothDamp and
 * rebuilds the transform from them. Panning is allowed only while the target distance is at or
 * under zoomThresholdForPan, and zooming past that snaps the pan target back to zero.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [Header("Настройки цели (Ось Y)")]
    public float targetY;
    public float minTargetY = 0f;

    [Header("Настройки позиции камеры (Зум)")]
    public float distance = 10f;
    public float minDistance = 3f;
    public float maxDistance = 30f;
    public float zoomSpeed = 0.05f;

    public float maxTargetY = 15;
    public float moveTargetSpeed = 0.02f;

    public float addingHeight = 3f;

    [Header("Настройки вращения")]
    public float rotationSpeed = 0.2f;
    /// <summary>
    /// Smoothed orbit angle in degrees; serialized so its inspector value sets the starting angle
    /// that Start copies into the target.
    /// </summary>
    [SerializeField] private float currentAngle = -45f;

    [Header("Настройки смещения (Pan)")]
    [Tooltip("Скорость смещения камеры по горизонтали")]
    public float panSpeed = 0.03f;
    [Tooltip("При каком отдалении камеры разрешено смещение? (Если отдалить дальше - смещение сбросится)")]
    public float zoomThresholdForPan = 15f;
    [Tooltip("Максимальное смещение от центра комнаты")]
    public float maxPanDistance = 10f;

    [Header("Настройки плавности (Сглаживание)")]
    [Range(0.01f, 0.5f)]
    public float smoothTime = 0.1f;

    /// <summary>
    /// Pixel threshold used two ways: against a single finger's movement and against the change in
    /// pinch distance.
    /// </summary>
    public float touchDeadZone = 1.5f;

    // Целевые значения, к которым мы стремимся
    private float _targetAngle;
    private float _targetY;
    private float _targetDistance;

    // Текущее смещение камеры (Vector2: X для горизонтали, Y для вертикали по осям мира)
    private Vector2 _targetPanOffset;
    private Vector2 _currentPanOffset;

    // Переменные скорости
    private float _angleVelocity;
    private float _yVelocity;
    private float _distanceVelocity;
    private Vector2 _panVelocity; // Для Vector2 SmoothDamp

    void Start()
    {
        _targetAngle = currentAngle;
        _targetY = targetY;
        _targetDistance = distance;
        _targetPanOffset = Vector2.zero;
        _currentPanOffset = Vector2.zero;
        // Places the camera at once so the first frame does not show the transform's scene
        // position.
        UpdateCameraPosition();
    }

    void LateUpdate()
    {
        HandleInput();
        // Runs after input so a zoom-out made this frame also clears any pan added this frame.
        CheckPanReset();

        SmoothMovement(); // Применяем инерцию/задержку
        UpdateCameraPosition(); // Обновляем позицию на основе текущих (уже сглаженных) значений
    }


    void HandleInput()
    {
        // --- Тач-управление ---
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            // Comparing squared lengths avoids a square root; with the default 1.5, a finger must
            // move more than 1.5 pixels (squared length above 2.25).
            if (touch.phase == TouchPhase.Moved && touch.deltaPosition.sqrMagnitude > touchDeadZone * touchDeadZone)
            {
                _targetAngle += touch.deltaPosition.x * rotationSpeed;
                _targetY -= touch.deltaPosition.y * moveTargetSpeed;
                _targetY = Mathf.Clamp(_targetY, minTargetY, maxTargetY);
            }
        }
        else if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
            // Positive when the fingers spread apart.
            float deltaMagnitudeDiff = touchDeltaMag - prevTouchDeltaMag;

            if (Mathf.Abs(deltaMagnitudeDiff) > touchDeadZone)
            {
                // Spreading zooms in: a 20-pixel spread with zoomSpeed 0.05 brings the camera 1
                // unit closer.
                _targetDistance -= deltaMagnitudeDiff * zoomSpeed;
                _targetDistance = Mathf.Clamp(_targetDistance, minDistance, maxDistance);
            }

            // Checked every two-finger frame, even when the pinch stayed inside the dead zone, so
            // a steady two-finger drag still pans.
            if (_targetDistance <= zoomThresholdForPan)
            {
                Vector2 twoFingerDelta = (touchZero.deltaPosition + touchOne.deltaPosition) / 2f;
                ApplyPan(twoFingerDelta.x, twoFingerDelta.y);
            }
        }
        // --- ПК-управление ---
        else
        {
            if (Input.GetMouseButton(0))
            {
                _targetAngle += Input.GetAxis("Mouse X") * rotationSpeed * 20f;
                _targetY -= Input.GetAxis("Mouse Y") * moveTargetSpeed * 20f;
                _targetY = Mathf.Clamp(_targetY, minTargetY, maxTargetY);
            }
            else if (Input.GetMouseButton(1) && _targetDistance <= zoomThresholdForPan)
            {
                ApplyPan(Input.GetAxis("Mouse X") * 20f, Input.GetAxis("Mouse Y") * 20f);
            }

            float scroll = Input.GetAxis("Mouse ScrollWheel");
            if (scroll != 0)
            {
                // A scroll of 0.1 with zoomSpeed 0.05 moves the camera 0.5 units closer.
                _targetDistance -= scroll * zoomSpeed * 100f;
                _targetDistance = Mathf.Clamp(_targetDistance, minDistance, maxDistance);
            }
        }
    }

    void ApplyPan(float deltaX, float deltaY)
    {
        // Right and forward are flattened onto the XZ plane and renormalized so pan stays
        // horizontal whatever the camera's pitch.
        Vector3 right = transform.right;
        right.y = 0;
        right.Normalize();

        Vector3 forward = transform.forward;
        forward.y = 0;
        forward.Normalize();

        Vector3 moveInWorld = right * -deltaX + forward * -deltaY;
        // The Vector2 stores world X in x and world Z in y.
        _targetPanOffset += new Vector2(moveInWorld.x, moveInWorld.z) * panSpeed;

        // Clamps to a circle: with maxPanDistance 10, an offset of (12, 0) becomes (10, 0).
        if (_targetPanOffset.magnitude > maxPanDistance)
        {
            _targetPanOffset = _targetPanOffset.normalized * maxPanDistance;
        }
    }

    void CheckPanReset()
    {
        if (_targetDistance > zoomThresholdForPan)
        {
            _targetPanOffset = Vector2.zero;
        }
    }

    void SmoothMovement()
    {
        // Плавно подтягиваем текущие значения к целевым
        currentAngle = Mathf.SmoothDamp(currentAngle, _targetAngle, ref _angleVelocity, smoothTime);
        targetY = Mathf.SmoothDamp(targetY, _targetY, ref _yVelocity, smoothTime);
        // Each value has its own velocity field, which SmoothDamp must keep between frames; all
        // share smoothTime.
        distance = Mathf.SmoothDamp(distance, _targetDistance, ref _distanceVelocity, smoothTime);
        _currentPanOffset = Vector2.SmoothDamp(_currentPanOffset, _targetPanOffset, ref _panVelocity, smoothTime);
    }

    void UpdateCameraPosition()
    {
        // Точка, на которую направлена камера (с учетом смещения)
        Vector3 lookAtTarget = new Vector3(_currentPanOffset.x, targetY, _currentPanOffset.y);

        // Расчет позиции камеры
        float angleInRadians = currentAngle * Mathf.Deg2Rad;
        // Angle 0 places the camera on +Z from the target; at -45° and distance 10 it sits about
        // (-7.07, 7.07) from it.
        float xPos = lookAtTarget.x + distance * Mathf.Sin(angleInRadians);
        float zPos = lookAtTarget.z + distance * Mathf.Cos(angleInRadians);

        // Height above the point is fixed at addingHeight, so the view gets flatter as distance
        // grows.
        transform.position = new Vector3(xPos, targetY + addingHeight, zPos);
        transform.LookAt(lookAtTarget);
    }
}
