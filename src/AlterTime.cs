/*
 * Adds seconds to, or subtracts them from, the MMCountdown on this GameObject: 30 by default for
 * adding, 2 for subtracting.
 */
using UnityEngine;
using MoreMountains.Tools;

public class AlterTime : MonoBehaviour//for debugging
{
    public void AddTime(float seconds = 30f)
    {
        gameObject.GetComponent<MMCountdown>().CurrentTime += seconds;
    }

    public void SubtractTime(float seconds = 2f)
    {
        gameObject.GetComponent<MMCountdown>().CurrentTime -= seconds;
    }
}
