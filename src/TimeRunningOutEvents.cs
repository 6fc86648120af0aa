/*
 * Watches the MMCountdown and raises m_timeIsRunningOut once when time drops to or below
 * m_upperTimeLimit. It raises m_timeWentBackUp once time rises above that limit again, with
 * m_isUpperTimeLimitReached acting as the latch between the two. StartVignetteLoop switches the
 * vignette shaker to red and pulses it until the time recovers. ResetVignetteValues plays a
 * near-instant shake back to m_initialColor and then restores the shaker's settings.
 */
using MoreMountains.FeedbacksForThirdParty;
using MoreMountains.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TimeRunningOutEvents : MonoBehaviour
{
    [SerializeField] private GameObject m_timer;
    [SerializeField] private GameObject m_postProcessing;

    [SerializeField] private float m_upperTimeLimit;
    [SerializeField] private float m_lowerTimeLimit;

    public UnityEvent m_timeIsRunningOut;
    public UnityEvent m_timeWentBackUp;
    private Color m_initialColor = new Color(0, 0, 0, 0.99999f);
    private Color m_shakerColor = new Color(1, 0, 0, 0.9372549f);//default 0, 0, 0, 100, 0 not values from overheating range
    private bool m_isUpperTimeLimitReached;

    private const float m_initialDuration = 1.5f;//better do not change even when there is a better/other mobile solution

    private void Update()
    {
        float currentTime = m_timer.transform.GetComponent<MMCountdown>().CurrentTime;
        // With an upper limit of 10, reaching 10.0 fires running out once, and adding 30 seconds
        // to reach 40 fires back up once.
        if (m_isUpperTimeLimitReached && currentTime > m_upperTimeLimit)
        {
            m_isUpperTimeLimitReached = false;
            m_timeWentBackUp?.Invoke();
        }
        else if(!m_isUpperTimeLimitReached)
        {
            if(currentTime <= m_upperTimeLimit)
            {
                m_isUpperTimeLimitReached = true;
                m_timeIsRunningOut?.Invoke();
            }
        }
    }

    public void StartVignetteLoop()
    {
        m_postProcessing.GetComponent<MMVignetteShaker>().TargetColor = m_shakerColor;
        StartCoroutine(VignetteLooping());
    }

    private IEnumerator VignetteLooping()
    {
        // Below the lower limit, it pulses every 0.5 s. Between the two limits, it pulses about
        // every 5 s, waiting in 1 s steps and cutting the wait short once the time drops to the
        // lower limit. The loop ends once the time is above the upper limit.
        while(m_timer.transform.GetComponent<MMCountdown>().CurrentTime <= m_upperTimeLimit)
        {
            int waitedSeconds = 0;
            m_postProcessing.GetComponent<MMVignetteShaker>().Play();
            if (m_timer.transform.GetComponent<MMCountdown>().CurrentTime <= m_lowerTimeLimit)
                yield return new WaitForSeconds(0.5f);
            else
            {
                while (m_timer.transform.GetComponent<MMCountdown>().CurrentTime > m_lowerTimeLimit && waitedSeconds < 5)
                {
                    yield return new WaitForSeconds(1f);
                    waitedSeconds++;
                }
            }
        }
    }

    public void ResetVignetteValues()//Sadge solution but works
    {
        // Resetting is switched on and the duration set to 0.01 s so the shake snaps to
        // m_initialColor; both are then set back to a 1.5 s duration with resetting off.
        m_postProcessing.GetComponent<MMVignetteShaker>().AlwaysResetTargetValuesAfterShake = true;
        m_postProcessing.GetComponent<MMVignetteShaker>().ShakeDuration = 0.01f;
        m_postProcessing.GetComponent<MMVignetteShaker>().TargetColor = m_initialColor;
        m_postProcessing.GetComponent<MMVignetteShaker>().Play();
        m_postProcessing.GetComponent<MMVignetteShaker>().ShakeDuration = m_initialDuration;
        m_postProcessing.GetComponent<MMVignetteShaker>().AlwaysResetTargetValuesAfterShake = false;
    }
}
