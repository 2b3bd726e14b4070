using UnityEngine;

/// <summary>
/// This holds no state, and both lifecycle methods are empty.
/// </summary>
public class PrefUtils : MonoBehaviour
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
