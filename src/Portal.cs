/*
 * Keeps the portal's particle emission off until the player can win, then turns emission on and
 * activates the first child, once.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Portal : MonoBehaviour
{
    private bool m_emissionEnabled;
    private ParticleSystem.EmissionModule m_particleEmission;

    void Start()
    {
        m_particleEmission = gameObject.GetComponent<ParticleSystem>().emission;
        m_particleEmission.enabled = false;
        m_emissionEnabled = false;
    }

    void Update()
    {
        // The flag is checked first, so CanWin is no longer queried once the portal is active. The
        // first player must carry a CollectiblesPickup.
        if (!m_emissionEnabled && LevelManager.Instance.Players[0]
            .gameObject.GetComponent<CollectiblesPickup>().CanWin())
        {
            m_particleEmission.enabled = true;
            m_emissionEnabled = true;
            transform.GetChild(0).gameObject.SetActive(true);
        }
    }
}
