/*
 * Moves the player car forward at constant speed and steers it sideways toward a target x that is
 * set by dragging a pointer horizontally. Update reads the input and moves _targetX. FixedUpdate
 * moves the Rigidbody toward that target and yaws the nose toward the side it is moving to.
 * Hitting a traffic car or a static obstacle freezes both loops and raises OnPlayerDied once.
 */
using UnityEngine;

namespace Player
{
    [RequireComponent(typeof(Rigidbody))]
    public class PlayerCarController : MonoBehaviour
    {
        [Header("Скорость движения")]
        public float forwardSpeed = 20f;
        public float sideSpeed = 15f;
        public float horizontalLimit = 4.5f;

        [Header("Управление")]
        public float swipeSensitivity = 1.5f;

        [Header("Визуальный наклон ")]
        [Tooltip("На сколько градусов поворачивается нос машины при перестроении")]
        public float maxTiltAngle = 15f;
        
        [Tooltip("Как быстро машина выравнивается обратно")]
        public float tiltSpeed = 10f;

        private Rigidbody _rb;
        /// <summary>
        /// Once false, only Start sets this back to true.
        /// </summary>
        private bool _isAlive = true;
        private float _targetX;
        private Vector2 _lastInputPosition; // Запоминаем позицию пальца

        private void Start()
        {
            _rb = GetComponent<Rigidbody>();
            _isAlive = true;
            _targetX = transform.position.x;
        }

        private void Update()
        {
            if (!_isAlive) return;

            if (Input.GetMouseButtonDown(0))
            {
                _lastInputPosition = Input.mousePosition; // Запомнили точку соприкосновения
            }
            else if (Input.GetMouseButton(0))
            {
                float deltaX = Input.mousePosition.x - _lastInputPosition.x;
                _lastInputPosition = Input.mousePosition; // Обновили точку для следующего кадра

                // Делим на ширину экрана, чтобы движение было интуитивным на любом телефоне
                _targetX += (deltaX / Screen.width) * swipeSensitivity * 10f;
                _targetX = Mathf.Clamp(_targetX, -horizontalLimit, horizontalLimit);
            }
        }

        private void FixedUpdate()
        {
            if (!_isAlive) return;

            Vector3 currentPos = _rb.position;
            
            // Считаем целевую позицию
            float moveX = Mathf.MoveTowards(currentPos.x, _targetX, sideSpeed * Time.fixedDeltaTime);
            Vector3 targetPos = new Vector3(moveX, currentPos.y, currentPos.z + forwardSpeed * Time.fixedDeltaTime);
            _rb.MovePosition(targetPos);

            // --- ЭМУЛЯЦИЯ ДИНАМИКИ ПОВОРОТА ---
            // Считаем, с какой скоростью мы сейчас перемещаемся по оси X
            float currentVelocityX = (moveX - currentPos.x) / (sideSpeed * Time.fixedDeltaTime);
            
            // Наклоняем машину в сторону движения
            Quaternion targetRotation = Quaternion.Euler(0, currentVelocityX * maxTiltAngle, 0);
            // A factor of 10 × 0.02 = 0.2 closes a fifth of the remaining angle each step.
            _rb.MoveRotation(Quaternion.Lerp(_rb.rotation, targetRotation, tiltSpeed * Time.fixedDeltaTime));
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Stops a second hit from raising the death event again.
            if (!_isAlive) return;

            // Only these two component types are fatal. All other collisions are ignored.
            if (collision.gameObject.GetComponent<TrafficCar>() != null || 
                collision.gameObject.GetComponent<Obstacle.StaticObstacle>() != null)
            {
                _isAlive = false;
                GameEvents.OnPlayerDied?.Invoke();
            }
        }
    }
}
