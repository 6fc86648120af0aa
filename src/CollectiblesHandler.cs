/*
 * Spawns collectibles and keeps their running total. CreateCollectible places the prefab 2 units
 * above the given tile centre and records that position. It increments the total, asks SpawnArrows
 * to pair a directional arrow with the new object, and pushes the new total to the display text. A
 * separate flag, set through SetFinishedCreatingTrue, marks that spawning is complete;
 * CollectiblesPickup.CanWin needs both the flag and the total.
 */
using UnityEngine;

public class CollectiblesHandler : MonoBehaviour
{
    [SerializeField] private GameObject m_collectible;
    [SerializeField] private GameObject m_arrowSpawner;
    [SerializeField] private GameObject m_collectibleDisplayText;
    private bool m_hasFinishedCreating;
    private int m_collectiblesTotalAmount;
    
    public void CreateCollectible(Vector3 tileCenterPosition)
    {
        Vector3 position = tileCenterPosition;
        position.y += 2;
        GameObject collectible = Instantiate(m_collectible, position, m_collectible.transform.rotation);
        collectible.GetComponent<Collectible>().InstantiatedPosition = position;
        // Incremented before the text update, so spawning the third collectible shows a total of
        // 3.
        m_collectiblesTotalAmount++;
        m_arrowSpawner.GetComponent<SpawnArrows>().AssignArrowToCollectible(collectible);
        m_collectibleDisplayText.GetComponent<UpdateCollectibleDisplayText>().UpdateText(m_collectiblesTotalAmount);
    }

    public int GetCollectiblesTotalAmount()
    {
        return m_collectiblesTotalAmount;
    }

    public void SetFinishedCreatingTrue()
    {
        m_hasFinishedCreating = true;
    }

    public bool HasFinishedCreating()
    {
        return m_hasFinishedCreating;
    }
}
