using UnityEngine;

/// <summary>
/// Empty component; it has no effect.
/// </summary>
public class InfoMobileAdjustments : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }
}
