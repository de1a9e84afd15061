/*
 * Marks each furniture instance for placement. Awake computes the combined local bounds of the
 * object's own BoxColliders and stores their centre and bottom for the controller's rotation and
 * floor snapping. It also builds a see-through cube of that size as a highlight. Trigger enter and
 * exit on obstacleLayers keep a count of overlaps. The highlight shows green at zero and red
 * otherwise, and IsPlacementValid applies the same test for ConfirmPlacement.
 */
using UnityEngine;

public class FurnitureObject : MonoBehaviour
{
    /// <summary>
    /// The placing controller sets this, and the palette reads its slots.
    /// </summary>
    [HideInInspector] public FurnitureItemSO runtimeItemData;

    [Header("Тип объекта")]
    public bool isWallObject = false; // Галочку ставить только если предмет висит на стене (картина, полка)

    [Header("Настройки")]
    public LayerMask obstacleLayers; 

    /// <summary>
    /// Goes up on each enter and down on each exit from an obstacle layer.
    /// </summary>
    private int _obstaclesCount = 0;
    private GameObject _highlightBox;
    private Material _highlightMaterial;

    [HideInInspector] public Vector3 bottomOffset;
    [HideInInspector] public Vector3 centerOffset;

    public bool IsPlacementValid => _obstaclesCount == 0;

    void Awake()
    {
        CalculateSmartPivot();
        CreateHighlightBox();
    }

    private void CalculateSmartPivot()
    {
        // Reads only colliders on this object, not its children. With none, both offsets stay
        // zero.
        BoxCollider[] colliders = GetComponents<BoxCollider>();
        if (colliders.Length == 0) return;

        // Builds the bounds in local space. For example, boxes with centres at y 0.5 and 1.5 and
        // size 1 give a centre of (0,1,0), extents y of 1, and a bottomOffset of (0,0,0).
        Bounds totalBounds = new Bounds(colliders[0].center, colliders[0].size);
        for (int i = 1; i < colliders.Length; i++)
        {
            totalBounds.Encapsulate(new Bounds(colliders[i].center, colliders[i].size));
        }

        centerOffset = totalBounds.center;

        bottomOffset = totalBounds.center;
        bottomOffset.y -= totalBounds.extents.y;
    }

    private void CreateHighlightBox()
    {
        BoxCollider[] colliders = GetComponents<BoxCollider>();
        // With no BoxCollider, no highlight is made, so SetEditMode and UpdateColor do nothing.
        if (colliders.Length == 0) return;

        Bounds totalBounds = new Bounds(colliders[0].center, colliders[0].size);
        for (int i = 1; i < colliders.Length; i++)
        {
            totalBounds.Encapsulate(new Bounds(colliders[i].center, colliders[i].size));
        }

        _highlightBox = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // Removes the cube's own collider, so it raises no triggers and blocks no raycasts.
        Destroy(_highlightBox.GetComponent<Collider>());
        
        _highlightBox.transform.SetParent(transform);
        _highlightBox.transform.localPosition = totalBounds.center;
        _highlightBox.transform.localRotation = Quaternion.identity;
        // Made 2% larger so the box shows just outside the object.
        _highlightBox.transform.localScale = totalBounds.size * 1.02f;

        // A transparent sprite shader, so the 0.4 alpha set in UpdateColor shows through.
        _highlightMaterial = new Material(Shader.Find("Sprites/Default"));
        _highlightBox.GetComponent<Renderer>().material = _highlightMaterial;
        _highlightBox.SetActive(false);
    }

    private void OnDestroy()
    {
        // The material was made here, so it is not destroyed with the object.
        if (_highlightMaterial != null) Destroy(_highlightMaterial);
    }

    public void SetEditMode(bool active)
    {
        if (_highlightBox != null)
        {
            _highlightBox.SetActive(active);
            if (active) UpdateColor();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Turns the layer number into its mask bit. Layer 8 becomes 256, which is tested against
        // obstacleLayers.
        if (((1 << other.gameObject.layer) & obstacleLayers) != 0)
        {
            _obstaclesCount++;
            UpdateColor();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (((1 << other.gameObject.layer) & obstacleLayers) != 0)
        {
            _obstaclesCount--;
            UpdateColor();
        }
    }

    private void UpdateColor()
    {
        if (_highlightMaterial != null)
        {
            Color targetColor = IsPlacementValid ? new Color(0f, 1f, 0f, 0.4f) : new Color(1f, 0f, 0f, 0.4f);
            _highlightMaterial.color = targetColor;
        }
    }
}
