/*
 * Runs the place-and-edit cycle for furniture. Update picks one of three modes each frame. While
 * an item is active, mouse input moves or rotates it. While a shop item is chosen but nothing is
 * active, a click on floor or wall loads its prefab through Addressables. Otherwise a double click
 * picks up a piece already placed. The active object and its FurnitureObject are shared state:
 * TryPlaceFurniture or TrySelectPlacedFurniture sets them, and only ConfirmPlacement or
 * CancelPlacement clears them, both called by UI buttons like the tool selectors. _isInteracting
 * tells a drag in progress from idle selection, when the edit panel follows the object on screen.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.EventSystems;

public class FurnitureController : MonoBehaviour
{
    [Header("Настройки")]
    public FurnitureItemSO currentItemData;
    /// <summary>
    /// Floor items raycast only this mask, both to find where to go and to compute the drag offset.
    /// </summary>
    public LayerMask floorLayer;
    /// <summary>
    /// Wall items raycast against this mask, and floor items sweep their box against it so they
    /// stop at walls.
    /// </summary>
    public LayerMask wallLayer;
    /// <summary>
    /// Used only by the double-click pick.
    /// </summary>
    public LayerMask furnitureLayer;

    [Header("Связь с UI")]
    [SerializeField] private GameObject shopPanel;
    [SerializeField] private GameObject editPanel;
    [SerializeField] private GameObject rotate90Button;
    public FurniturePaletteUI paletteUI;

    [Header("Настройки взаимодействия")]
    public float rotationSpeed = 5f;
    /// <summary>
    /// Maximum seconds between two clicks for a pick. With the default 0.3, clicks at 1.00 and 1.25
    /// try a pick, but clicks at 1.00 and 1.40 do not.
    /// </summary>
    public float doubleClickThreshold = 0.3f;

    [Header("Связь с камерой")]
    public MonoBehaviour cameraController; // Ссылка на ваш скрипт управления камерой

    private GameObject _activeFurniture;
    private FurnitureObject _activeFurnitureScript;
    private Camera _cam;
    private bool _isInteracting;
    private Vector3 _lastInputPos;
    private Vector3 _dragOffset;
    private float _lastClickTime;
    
    private EditTool _currentTool;

    void Start()
    {
        _cam = Camera.main;
        
        // Автоматический поиск контроллера камеры, если не назначен через Инспектор
        if (cameraController == null && _cam != null)
        {
            // Looks the camera script up by its type name as a string. If none is found the field
            // stays null and LockCamera does nothing.
            cameraController = _cam.GetComponent("CameraController") as MonoBehaviour;
        }

        // Clears any item set in the Inspector, so placing starts only after
        // SelectFurnitureAndCloseShop.
        currentItemData = null;
        editPanel.SetActive(false);
        if (rotate90Button != null) rotate90Button.SetActive(false);
    }

    void Update()
    {
        // The branches are exclusive and ordered. An active object takes all input, so a chosen
        // shop item or a double click waits until that object is confirmed or cancelled.
        if (_activeFurniture != null)
        {
            HandleEditing();
        }
        else if (currentItemData != null)
        {
            // _isInteracting stays set while the item loads, so a second click spawns nothing.
            if (Input.GetMouseButtonDown(0) && !_isInteracting && !shopPanel.activeSelf && !IsPointerOverUI())
            {
                TryPlaceFurniture();
            }
        }
        else if (Input.GetMouseButtonDown(0) && !shopPanel.activeSelf && !IsPointerOverUI())
        {
            // The first click only starts the timer, and a second click within the threshold tries
            // the pick. A miss still stores the time.
            if (Time.time - _lastClickTime <= doubleClickThreshold)
            {
                TrySelectPlacedFurniture();
            }
            _lastClickTime = Time.time;
        }
    }

    private void HandleEditing()
    {
        // A press over UI starts nothing, so taps on edit panel buttons do not grab the object.
        if (Input.GetMouseButtonDown(0) && !IsPointerOverUI())
        {
            _lastInputPos = Input.mousePosition;

            if (_currentTool == EditTool.Move)
            {
                Ray screenRay = _cam.ScreenPointToRay(Input.mousePosition);
                // The 0.5 radius makes the object easier to grab than a thin ray would. The cast
                // uses every layer, and a hit on the object or any of its children counts.
                float sphereRadius = 0.5f;
                RaycastHit[] hits = Physics.SphereCastAll(screenRay, sphereRadius, 100f);

                bool clickedOnFurniture = false;
                foreach (var hit in hits)
                {
                    if (hit.transform.IsChildOf(_activeFurniture.transform) || hit.transform == _activeFurniture.transform)
                    {
                        clickedOnFurniture = true;
                        break;
                    }
                }

                if (clickedOnFurniture)
                {
                    // Смещение от точки клика по полу (только для напольных предметов)
                    if (!_activeFurnitureScript.isWallObject && Physics.Raycast(screenRay, out RaycastHit floorHit, 100f, floorLayer))
                    {
                        // Keeps the horizontal gap between the pivot and the grabbed floor point,
                        // so the object does not jump under the cursor. For example, a pivot at
                        // (2,0,3) and a click at (1.5,0,3) give an offset of (0.5,0,0). The y is
                        // dropped because the floor decides the height.
                        _dragOffset = _activeFurniture.transform.position - floorHit.point;
                        _dragOffset.y = 0; 
                    }
                    else
                    {
                        // Wall items snap their pivot straight to the hit point, so they need no
                        // offset.
                        _dragOffset = Vector3.zero;
                    }

                    StartInteraction();
                }
            }
            else if (_currentTool == EditTool.Rotate)
            {
                StartInteraction();
            }
        }

        // Движение
        if (Input.GetMouseButton(0) && _isInteracting)
        {
            // This also runs in the frame of the press, so the first step applies at once.
            Vector3 mousePos = Input.mousePosition;
            Ray screenRay = _cam.ScreenPointToRay(mousePos);

            if (_currentTool == EditTool.Move)
            {
                if (_activeFurnitureScript.isWallObject)
                {
                    if (Physics.Raycast(screenRay, out RaycastHit wallHit, 100f, wallLayer))
                    {
                        // Each frame the item is set on the hit point and faces along the wall
                        // normal, so dragging past a corner turns it onto the next wall. This path
                        // does no collision sweep.
                        _activeFurniture.transform.position = wallHit.point; 
                        _activeFurniture.transform.rotation = Quaternion.LookRotation(wallHit.normal);
                    }
                }
                else
                {
                    if (Physics.Raycast(screenRay, out RaycastHit floorHit, 100f, floorLayer))
                    {
                        // bottomOffset is the local point at the bottom of the colliders.
                        // TransformVector turns it into world space with rotation and scale, and
                        // subtracting its y puts that bottom at the floor height. For example,
                        // floor y 0 and an offset y of -0.5 give a centre y of 0.5.
                        Vector3 centerOffsetWorld = _activeFurniture.transform.TransformVector(_activeFurnitureScript.bottomOffset);
                        Vector3 currentCenterPos = _activeFurniture.transform.position;
                        Vector3 targetCenterPos = floorHit.point + _dragOffset;
                        targetCenterPos.y = floorHit.point.y - centerOffsetWorld.y; 

                        Vector3 targetMove = (targetCenterPos - currentCenterPos);
                        float moveDistance = targetMove.magnitude;

                        // Moves of 0.001 or less skip the sweep and set the position directly.
                        if (moveDistance > 0.001f)
                        {
                            BoxCollider col = _activeFurniture.GetComponent<BoxCollider>();
                            if (col != null)
                            {
                                Vector3 worldCenter = _activeFurniture.transform.TransformPoint(col.center);
                                // Uses half the scaled size of the first BoxCollider only. The
                                // 0.49 factor shrinks the box a little, so surfaces it already
                                // touches are less likely to stop the sweep.
                                Vector3 worldHalfExtents = Vector3.Scale(col.size, _activeFurniture.transform.lossyScale) * 0.49f;
                                
                                // Sweeps the box, rotated like the object, along the wanted move
                                // and checks it against walls only.
                                if (Physics.BoxCast(worldCenter, worldHalfExtents, targetMove.normalized, out RaycastHit firstWallHit, _activeFurniture.transform.rotation, moveDistance, wallLayer))
                                {
                                    // Stops 0.01 short of the wall. A hit at 0.30 moves the box
                                    // 0.29 forward, and a hit at 0.005 moves it 0.
                                    float safeMoveFirstStep = Mathf.Max(0f, firstWallHit.distance - 0.01f);
                                    Vector3 remainingMove = targetMove - targetMove.normalized * safeMoveFirstStep;
                                    
                                    // Projecting the rest of the move onto the wall plane lets the
                                    // object slide along the wall instead of stopping dead.
                                    Vector3 slideMove = Vector3.ProjectOnPlane(remainingMove, firstWallHit.normal);
                                    
                                    if (slideMove.magnitude > 0.001f)
                                    {
                                        // A second sweep from the stopped point along the slide
                                        // catches another wall, as in a corner, and cuts the slide
                                        // just before it.
                                        if (Physics.BoxCast(worldCenter + targetMove.normalized * safeMoveFirstStep, worldHalfExtents, slideMove.normalized, out RaycastHit secondWallHit, _activeFurniture.transform.rotation, slideMove.magnitude, wallLayer))
                                        {
                                            slideMove = slideMove.normalized * Mathf.Max(0f, secondWallHit.distance - 0.01f);
                                        }
                                    }

                                    targetCenterPos = currentCenterPos + targetMove.normalized * safeMoveFirstStep + slideMove;
                                }
                            }
                        }

                        // The height is set again because the sweep result can carry a vertical
                        // part from the wall normal.
                        targetCenterPos.y = floorHit.point.y - centerOffsetWorld.y;
                        _activeFurniture.transform.position = targetCenterPos;
                    }
                }
            }
            else if (_currentTool == EditTool.Rotate)
            {
                // Horizontal mouse motion since the last frame turns the object. A move of 10
                // pixels with speed 5 gives -10 degrees.
                float mouseDeltaX = Input.mousePosition.x - _lastInputPos.x;
                // Turning about the bounds centre from centerOffset keeps the object in place
                // instead of swinging it around its pivot.
                Vector3 worldGeometricCenter = _activeFurniture.transform.TransformPoint(_activeFurnitureScript.centerOffset);

                if (_activeFurnitureScript.isWallObject)
                {
                    // After LookRotation the object's forward lies along the wall normal, so this
                    // spins it flat against the wall.
                    _activeFurniture.transform.RotateAround(worldGeometricCenter, _activeFurniture.transform.forward, -mouseDeltaX * rotationSpeed * 0.2f);
                }
                else
                {
                    _activeFurniture.transform.RotateAround(worldGeometricCenter, Vector3.up, -mouseDeltaX * rotationSpeed * 0.2f);
                }
            }

            // Updated every frame, so the delta is per frame and not since the press.
            _lastInputPos = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0) && _isInteracting)
        {
            EndInteraction();
        }

        // Постоянно обновляем панель, когда предмет выбран (в режиме ожидания)
        if (!_isInteracting)
        {
            // While idle the panel moves every frame, so camera motion keeps it beside the object.
            UpdateUIPosition();
        }
    }

    private void TrySelectPlacedFurniture()
    {
        Ray screenRay = _cam.ScreenPointToRay(Input.mousePosition);
        // Hits trigger colliders too, and reaches up to 1000 units.
        if (Physics.Raycast(screenRay, out RaycastHit hit, 1000f, furnitureLayer, QueryTriggerInteraction.Collide))
        {
            // Searches upward, so a click on a child collider still finds the root
            // FurnitureObject.
            FurnitureObject furnitureScript = hit.collider.GetComponentInParent<FurnitureObject>();

            if (furnitureScript != null)
            {
                _activeFurniture = furnitureScript.gameObject;
                _activeFurnitureScript = furnitureScript;
                
                _activeFurnitureScript.SetEditMode(true);
                // Each pick starts with the Move tool and hides the 90-degree button.
                _currentTool = EditTool.Move;
                if (rotate90Button != null) rotate90Button.SetActive(false);
                
                if (paletteUI != null) paletteUI.ShowColors(_activeFurnitureScript);

                _isInteracting = false;
                LockCamera(false); // Разрешаем двигать камеру, пока панель просто открыта для выбора инструмента
                UpdateUIPosition();
            }
        }
    }

    private void StartInteraction()
    {
        _isInteracting = true;
        // The panel stays hidden for the whole drag and comes back in EndInteraction.
        if (editPanel.activeSelf) editPanel.SetActive(false);
        
        // Блокируем камеру только во время перетаскивания пальцем/мышью
        if (_currentTool == EditTool.Move) LockCamera(true);
    }

    private void EndInteraction()
    {
        _isInteracting = false;
        
        UpdateUIPosition();
        editPanel.SetActive(true);
        
        // The camera is released here only for Move. A Rotate drag leaves it to the lock set by
        // SelectRotateTool.
        if (_currentTool == EditTool.Move) LockCamera(false);
    }

    private void UpdateUIPosition()
    {
        // Projects the object's pivot, not its collider centre.
        Vector3 screenPos = _cam.WorldToScreenPoint(_activeFurniture.transform.position);
        // A z of 0 or less means the point is behind the camera, so the panel hides instead of
        // showing at a mirrored spot.
        if (screenPos.z > 0)
        {
            if (!editPanel.activeSelf) editPanel.SetActive(true);
            
            // Raises the panel by 15% of screen height. On a 1080-pixel screen that is 162 pixels.
            float paletteHeightOffset = Screen.height * 0.15f;
            
            float targetX = screenPos.x;
            float targetY = screenPos.y + paletteHeightOffset;
            
            // Ограничиваем панель границами экрана, чтобы она не уходила в бесконечность
            RectTransform rt = editPanel.GetComponent<RectTransform>();
            if (rt != null)
            {
                // The position below is in screen pixels, so the rect size is scaled by lossyScale
                // into the same units. For example, a width of 400 at scale 1 on a 1920-wide
                // screen keeps X within 200 to 1720.
                float halfWidth = (rt.rect.width / 2f) * editPanel.transform.lossyScale.x;
                float halfHeight = (rt.rect.height / 2f) * editPanel.transform.lossyScale.y;
                
                targetX = Mathf.Clamp(targetX, halfWidth, Screen.width - halfWidth);
                targetY = Mathf.Clamp(targetY, halfHeight, Screen.height - halfHeight);
            }
            
            // Keeps the panel's current z.
            editPanel.transform.position = new Vector3(targetX, targetY, editPanel.transform.position.z);
        }
        else
        {
            if (editPanel.activeSelf) editPanel.SetActive(false);
        }
    }

    private void TryPlaceFurniture()
    {
        Ray ray = _cam.ScreenPointToRay(Input.mousePosition);
        // The item data, not a placed object, decides which surface the click must hit.
        LayerMask rayLayer = currentItemData.isWallObject ? wallLayer : floorLayer;

        if (Physics.Raycast(ray, out RaycastHit hit, 100f, rayLayer))
        {
            // Set before the async load starts and cleared in both branches of the callback.
            _isInteracting = true;
            
            Quaternion initRot = Quaternion.identity;
            // Wall items face along the hit normal. Floor items start unrotated.
            if (currentItemData.isWallObject) initRot = Quaternion.LookRotation(hit.normal);

            // The callback runs when loading ends. The null parent leaves the instance at the
            // scene root.
            currentItemData.prefabRef.InstantiateAsync(hit.point, initRot, null).Completed += (AsyncOperationHandle<GameObject> handle) =>
            {
                if (handle.Status == AsyncOperationStatus.Succeeded)
                {
                    _activeFurniture = handle.Result;
                    _activeFurnitureScript = _activeFurniture.GetComponent<FurnitureObject>();
                    // Must be set before ShowColors, which reads the slots from runtimeItemData.
                    _activeFurnitureScript.runtimeItemData = currentItemData; // Сохраняем данные о конфигурации
                    
                    FurnitureVisuals visuals = _activeFurniture.GetComponent<FurnitureVisuals>();
                    if (visuals != null) visuals.ApplyDefaultColors(currentItemData);
                    
                    if (paletteUI != null) paletteUI.ShowColors(_activeFurnitureScript);

                    if (!currentItemData.isWallObject)
                    {
                        Vector3 centerOffsetWorld = _activeFurniture.transform.TransformVector(_activeFurnitureScript.bottomOffset);
                        // Lifts floor items so their collider bottom sits on the clicked point.
                        // Wall items keep their pivot on the wall.
                        _activeFurniture.transform.position = hit.point - centerOffsetWorld;
                    }

                    _activeFurnitureScript.SetEditMode(true);
                    _currentTool = EditTool.Move;
                    if (rotate90Button != null) rotate90Button.SetActive(false);

                    // Clearing the choice means later clicks do not spawn more copies.
                    currentItemData = null; 
                    _isInteracting = false;
                    LockCamera(false); // Разрешаем камере двигаться сразу
                    UpdateUIPosition(); // Показываем панель для новой мебели
                }
                else
                {
                    // currentItemData is kept on failure, so another click tries the load again.
                    Debug.LogError("Не удалось загрузить " + currentItemData.itemName + ". Проверьте галочку Addressable на префабе!");
                    _isInteracting = false;
                }
            };
        }
    }
    
    public void Rotate90Degrees()
    {
        if (_activeFurniture != null)
        {
            Vector3 worldGeometricCenter = _activeFurniture.transform.TransformPoint(_activeFurnitureScript.centerOffset);
            
            if (_activeFurnitureScript.isWallObject)
            {
                // Для настенных предметов вращаем вокруг НОРМАЛИ стены (вращение в плоскости стены)
                _activeFurniture.transform.RotateAround(worldGeometricCenter, _activeFurniture.transform.forward, 90f);
            }
            else
            {
                // Для напольных вращаем вокруг мировой вертикали
                _activeFurniture.transform.RotateAround(worldGeometricCenter, Vector3.up, 90f);
                
                Vector3 euler = _activeFurniture.transform.eulerAngles;
                // Snaps the yaw to the nearest multiple of 90. For example, a free yaw of 37 plus
                // 90 is 127, and 127/90 rounds to 1, giving 90.
                _activeFurniture.transform.eulerAngles = new Vector3(euler.x, Mathf.Round(euler.y / 90f) * 90f, euler.z);
            }
        }
    }
    
    
    public void SelectMoveTool() 
    { 
        // The Move tool leaves the camera free until a drag starts on the object.
        _currentTool = EditTool.Move; 
        if (rotate90Button != null) rotate90Button.SetActive(false); 
        LockCamera(false); 
    }
    
    public void SelectRotateTool() 
    { 
        // Locks the camera as soon as the tool is chosen, and it stays locked through rotate
        // drags. It unlocks on SelectMoveTool, ConfirmPlacement or CancelPlacement.
        _currentTool = EditTool.Rotate; 
        if (rotate90Button != null) rotate90Button.SetActive(true); 
        LockCamera(true); 
    }

    public void ConfirmPlacement()
    {
        // While any obstacle overlaps, the button does nothing and the object stays in edit mode.
        if (_activeFurnitureScript != null && _activeFurnitureScript.IsPlacementValid)
        {
            _activeFurnitureScript.SetEditMode(false); 
            _activeFurniture = null;
            _activeFurnitureScript = null;
            editPanel.SetActive(false);
            if (paletteUI != null) paletteUI.HideColors();
            LockCamera(false); 
        }
    }

    public void CancelPlacement()
    {
        if (_activeFurniture != null)
        {
            // Frees the Addressables instance. This also removes a piece picked up again from the
            // room.
            Addressables.ReleaseInstance(_activeFurniture); 
            _activeFurniture = null;
            _activeFurnitureScript = null;
            editPanel.SetActive(false);
            if (paletteUI != null) paletteUI.HideColors();
            LockCamera(false);
        }
    }

    public void SelectFurnitureAndCloseShop(FurnitureItemSO itemToSelect) 
    { 
        // The next world click outside UI places this item.
        this.currentItemData = itemToSelect; 
        shopPanel.SetActive(false); 
    }

    // --- Вспомогательные методы ---
    private void LockCamera(bool isLocked)
    {
        if (cameraController != null)
        {
            // Turning the camera script off stops its Update from reacting to the same input.
            cameraController.enabled = !isLocked; 
        }
    }

    private bool IsPointerOverUI()
    {
        if (EventSystem.current != null)
        {
            // Checks the mouse pointer first, then the first touch by its finger id.
            if (EventSystem.current.IsPointerOverGameObject()) return true;
            if (Input.touchCount > 0 && EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) return true;
        }
        return false;
    }

    public enum EditTool { Move, Rotate }
}
