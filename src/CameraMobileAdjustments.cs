/*
 * A component whose Start method is empty, so attaching it adds no behaviour.
 */
using UnityEngine;

public class CameraMobileAdjustments : MonoBehaviour
{
    void Start()
    {
    }
}
