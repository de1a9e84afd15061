using UnityEngine;

/// <summary>
/// Declares no fields, and its Start and Update bodies are empty.
/// </summary>
public class FurnitureColor : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
