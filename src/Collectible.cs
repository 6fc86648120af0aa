/*
 * Stores the collectible's spawn position and destroys its linked arrow when the collectible
 * itself is destroyed.
 */
using UnityEngine;

public class Collectible : MonoBehaviour
{
    public Vector3 InstantiatedPosition { get; set; }
    public GameObject Arrow { get; set; }

    void OnDestroy()
    {
        Destroy(Arrow);
    }
}
