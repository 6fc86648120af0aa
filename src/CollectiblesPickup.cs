/*
 * Sits on the player and counts collectibles touched. Each pickup fires the event, plays the sound
 * and destroys the collectible. CanWin compares this count against the spawned total.
 */
using UnityEngine;
using UnityEngine.Events;

public class CollectiblesPickup : MonoBehaviour
{
    [SerializeField] private GameObject m_collectiblesHandler;
    [SerializeField] private AudioSource m_collectSound;
    public UnityEvent m_pickedUpCollectible;
    private int m_collectedCollectibles;

    void Start()
    {
        m_collectedCollectibles = 0;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Collectible"))
        {
            m_pickedUpCollectible.Invoke();
            m_collectedCollectibles++;
            m_collectSound.Play();
            Destroy(other.gameObject);
        }
    }

    public bool CanWin()
    {
        // The finished flag matters because before any collectible exists, both counts are 0 and
        // would already match.
        return m_collectiblesHandler.GetComponent<CollectiblesHandler>().HasFinishedCreating() && m_collectiblesHandler.GetComponent<CollectiblesHandler>().GetCollectiblesTotalAmount() == m_collectedCollectibles;
    }
}
