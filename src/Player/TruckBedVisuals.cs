/*
 * Shows collected boxes as pooled box objects stacked in a columns × rows grid on the truck bed,
 * layer after layer. A lost box is thrown off the back, and the most recent one goes first. While
 * enabled, it listens to OnBoxAddedToTruck and OnBoxLostFromTruck. AddBox places a new box in the
 * slot given by the stack count. DropBox pops the top box, makes it physical and sends it back to
 * the pool three seconds later. OnDrawGizmos previews the same grid in the editor, and OnValidate
 * keeps the size and padding cubic when uniformScale is on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    public class TruckBedVisuals : MonoBehaviour
    {
        [Header("Настройки кузова")]
        public Transform bedStartPoint; 
        public GameObject visualBoxPrefab;

        [Header("Сетка укладки")]
        public int columns = 3; 
        public int rows = 3;    

        [Header("Размеры и отступы ")]
        public bool uniformScale = true; 
        
        public Vector3 boxSize = new Vector3(1f, 1f, 1f);
        public Vector3 boxPadding = new Vector3(0.05f, 0.05f, 0.05f);

        [Header("Отрисовка в редакторе")]
        public int gizmoPreviewLayers = 3; 
        
        [Header("Физика выпадения")]
        public float dropUpForce = 5f;
        public float dropBackForce = 15f;
        public float dropTorque = 10f;

        /// <summary>
        /// Only the top box is ever removed, so the count always equals the next free slot index in
        /// AddBox.
        /// </summary>
        private Stack<GameObject> _stackedBoxes = new Stack<GameObject>();
        /// <summary>
        /// Taken from this same object in Awake. It may be null, and then no collision is ignored.
        /// </summary>
        private Collider _carCollider; // Сохраняем коллайдер тягача, чтобы выкинутые коробки в него не врезались

        // --- ФИЧА РЕДАКТОРА ---
        private void OnValidate()
        {
            // Runs in the editor when values change. While this is on, edits to y or z are
            // overwritten by x.
            if (uniformScale)
            {
                // Если включен квадратный размер, выравниваем Y и Z по X
                boxSize.y = boxSize.x;
                boxSize.z = boxSize.x;
                
                boxPadding.y = boxPadding.x;
                boxPadding.z = boxPadding.x;
            }
        }
        // ----------------------

        private void Awake()
        {
            _carCollider = GetComponent<Collider>();
        }

        private void OnEnable()
        {
            // Pairing the subscriptions with OnDisable means a disabled truck gets no events and
            // re-enabling does not add duplicate handlers.
            GameEvents.OnBoxAddedToTruck += AddBox;
            GameEvents.OnBoxLostFromTruck += DropBox;
        }

        private void OnDisable()
        {
            GameEvents.OnBoxAddedToTruck -= AddBox;
            GameEvents.OnBoxLostFromTruck -= DropBox;
        }

        private void OnDrawGizmos()
        {
            if (bedStartPoint == null) return;
            Gizmos.color = new Color(0, 1, 0, 0.5f);
            
            // With the default size and padding, each slot is 1.05 units apart on every axis.
            Vector3 spacing = boxSize + boxPadding;
            Matrix4x4 originalMatrix = Gizmos.matrix;
            // Drawing in bedStartPoint's local space lets the preview follow its position,
            // rotation and scale. The matrix is restored afterwards so other gizmos are not
            // affected.
            Gizmos.matrix = bedStartPoint.localToWorldMatrix;

            for (int layer = 0; layer < gizmoPreviewLayers; layer++)
            {
                for (int col = 0; col < columns; col++)
                {
                    for (int row = 0; row < rows; row++)
                    {
                        // Columns go along +x, layers along +y, and rows go backward along −z from
                        // the start point.
                        Vector3 gizmoPos = new Vector3(
                            col * spacing.x,
                            layer * spacing.y,
                            -row * spacing.z 
                        );
                        Gizmos.DrawWireCube(gizmoPos, boxSize);
                    }
                }
            }
            Gizmos.matrix = originalMatrix;
        }

        private void AddBox()
        {
            if (visualBoxPrefab == null || bedStartPoint == null) return;

            int index = _stackedBoxes.Count;
            int perLayer = columns * rows;
            // Example with a 3 × 3 grid: index 10 gives layer 1 and indexInLayer 1, so col 1 and
            // row 0. With default sizes that is local position (1.05, 1.05, 0).
            int layerIndex = index / perLayer;
            int indexInLayer = index % perLayer;

            int col = indexInLayer % columns;
            int row = indexInLayer / columns;

            Vector3 spacing = boxSize + boxPadding;

            Vector3 localPos = new Vector3(
                col * spacing.x,
                layerIndex * spacing.y,
                -row * spacing.z 
            );

            GameObject newBox = SimpleObjectPool.Instance.Get(visualBoxPrefab, bedStartPoint.position, bedStartPoint.rotation);
            // Parenting makes the box ride with the truck. The local position and scale are then
            // relative to bedStartPoint.
            newBox.transform.SetParent(bedStartPoint); 
            newBox.transform.localPosition = localPos;
            newBox.transform.localRotation = Quaternion.identity;
            newBox.transform.localScale = boxSize;

            Rigidbody rb = newBox.GetComponent<Rigidbody>();
            // A kinematic body with its collider off stays in its slot and does not collide with
            // the truck or the other boxes.
            if (rb != null) rb.isKinematic = true;

            Collider boxCollider = newBox.GetComponent<Collider>();
            if (boxCollider != null) boxCollider.enabled = false;

            _stackedBoxes.Push(newBox);
        }

        private void DropBox()
        {
            if (_stackedBoxes.Count == 0) return;

            GameObject boxToDrop = _stackedBoxes.Pop();

            // Unparenting lets the box stay in world space instead of following the truck.
            boxToDrop.transform.SetParent(null);

            // Включаем коллайдер и тут же запрещаем ему сталкиваться с тягачом
            Collider boxCol = boxToDrop.GetComponent<Collider>();
            if (boxCol != null)
            {
                boxCol.enabled = true;
                if (_carCollider != null)
                {
                    Physics.IgnoreCollision(boxCol, _carCollider);
                }
            }

            Rigidbody rb = boxToDrop.GetComponent<Rigidbody>();
            if (rb != null)
            {
                rb.isKinematic = false;

                // Сохраняем импульс от самого тягача, чтобы коробка не зависала в воздухе у бампера
                Rigidbody parentRb = GetComponent<Rigidbody>();
                if (parentRb != null)
                {
                    rb.linearVelocity = parentRb.linearVelocity;
                }

                // The impulse is relative to the truck's axes: up by dropUpForce and backward by
                // dropBackForce. With the defaults that is 5 up and 15 back.
                Vector3 resultantForce = (transform.up * dropUpForce) - (transform.forward * dropBackForce);
                rb.AddForce(resultantForce, ForceMode.Impulse);
                // Adds a random spin of up to dropTorque.
                rb.AddTorque(Random.insideUnitSphere * dropTorque, ForceMode.Impulse);
            }

            // The box is returned under visualBoxPrefab, the same key that AddBox used to take it.
            StartCoroutine(ReturnBoxToPool(boxToDrop, 3f));
        }

        /// <summary>
        /// Waits delay seconds, then hands the box back to the pool.
        /// </summary>
        private System.Collections.IEnumerator ReturnBoxToPool(GameObject box, float delay)
        {
            yield return new WaitForSeconds(delay);
            SimpleObjectPool.Instance.ReturnToPool(visualBoxPrefab, box);
        }
    }
}
