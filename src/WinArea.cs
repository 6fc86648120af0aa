/*
 * When the player enters while CanWin holds, reads the countdown's remaining time, stops the
 * countdown, and destroys the final arrow. It then stores scores in PlayerPrefs and starts a
 * coroutine that shows the portal fog after 0.5 s and loads the level through LevelSelector 1 s
 * later.
 */
using System.Collections;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class WinArea : MonoBehaviour
{
    [SerializeField] private GameObject m_portalFog;
    public GameObject Arrow { get; set; }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            if (other.gameObject.GetComponent<CollectiblesPickup>().CanWin())
            {
                // Needs an object tagged "Timer" that carries an MMCountdown.
                GameObject timer = GameObject.FindGameObjectWithTag("Timer");
                float time = timer.GetComponent<MMCountdown>().CurrentTime;
                
                timer.GetComponent<MMCountdown>().StopCountdown();
                Destroy(Arrow);

                // GetFloat returns 0 when no highscore is stored, so the first win with time left
                // always sets it. A new highscore stores currentScore as 0; otherwise currentScore
                // holds this time.
                if (time > PlayerPrefs.GetFloat("highscore"))
                {
                    PlayerPrefs.SetFloat("highscore", time);
                    PlayerPrefs.SetFloat("currentScore", 0);
                }
                else
                {
                    PlayerPrefs.SetFloat("currentScore", time);
                }

                StartCoroutine(ActivatePortal());
            }
        }
    }

    private IEnumerator ActivatePortal()
    { 
        yield return new WaitForSeconds(0.5f);
        m_portalFog.SetActive(true);
        yield return new WaitForSeconds(1f);
        GetComponent<LevelSelector>().GoToLevel();
    }
}
