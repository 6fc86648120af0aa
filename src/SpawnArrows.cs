/*
 * Creates directional arrows as children of this object: one per collectible, and one final arrow
 * toward EndIsland once the player can win. Each arrow's MaxArrowDistance is the distance between
 * the two corner objects, which DirectionalArrow uses for fading. Update stops polling CanWin
 * after the final arrow exists. EndIsland must be assigned before that point.
 */
using UnityEngine;
using MoreMountains.TopDownEngine;
using UnityEngine.UIElements;

public class SpawnArrows : MonoBehaviour
{
    [SerializeField] private GameObject m_arrowPrefab;
    [SerializeField] private GameObject m_bottomLeftCorner;
    [SerializeField] private GameObject m_topRightCorner;
    private bool m_isFinalArrowCreated;
    public Vector3 StartIslandPosition { get; set; }
    public GameObject EndIsland { get; set; }

    void Start()
    {
        m_isFinalArrowCreated = false;
    }

    void Update()
    {
        if (m_isFinalArrowCreated)
        {
            return;
        }
        
        if (LevelManager.Instance.Players[0]
            .gameObject.GetComponent<CollectiblesPickup>().CanWin())
        {
            CreateFinalArrow();
            m_isFinalArrowCreated = true;
        }
    }

    public void AssignArrowToCollectible(GameObject collectible)
    {
        GameObject arrow = Instantiate(m_arrowPrefab);
        arrow.transform.SetParent(this.transform);
        arrow.GetComponent<DirectionalArrow>().Collectible = collectible;
        // For corners at (0, 0, 0) and (30, 0, 40), this gives 50.
        arrow.GetComponent<DirectionalArrow>().MaxArrowDistance = Vector3.Distance(m_bottomLeftCorner.transform.position, m_topRightCorner.transform.position);
        // The back-link lets Collectible.OnDestroy remove this arrow when the collectible is
        // picked up.
        collectible.GetComponent<Collectible>().Arrow = arrow;
    }
    
    public void CreateFinalArrow()
    {
        GameObject arrow = Instantiate(m_arrowPrefab);
        arrow.transform.SetParent(this.transform);
        // The island position is captured once, when the arrow is created.
        arrow.GetComponent<DirectionalArrow>().EndIslandPosition = EndIsland.transform.position;
        // WinArea keeps this arrow so it can destroy it when the level is won.
        EndIsland.GetComponentInChildren<WinArea>().Arrow = arrow;
        arrow.GetComponent<DirectionalArrow>().MaxArrowDistance = Vector3.Distance(m_bottomLeftCorner.transform.position, m_topRightCorner.transform.position);
    }
}
