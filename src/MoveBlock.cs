/*
 * Raises a spawned block at 0.8 units per second until it is one Y scale above its spawn height.
 * Once ToBeDestroyed is set, it sinks the block at 1.2 units per second back to the spawn height.
 */
using UnityEngine;

public class MoveBlock : MonoBehaviour
{
    private float m_spawnPosition;
    private float m_endPosition;
    private const float m_movementSpeed = 0.8f;
    private const float m_sinkingSpeed = 1.2f;

    public bool ToBeDestroyed { get; set; }

    void Start()
    {
        m_spawnPosition = transform.position.y;
        // Spawning at y = -0.5 with a Y scale of 1 rises to 0.5.
        m_endPosition = transform.position.y + transform.localScale.y;
        ToBeDestroyed = false;
    }

    void Update()
    {
        if (!ToBeDestroyed && transform.position.y < m_endPosition)
        {
            Vector3 rising = transform.position;
            rising.y += m_movementSpeed * Time.deltaTime;
            transform.position = rising;
        }
        else if (ToBeDestroyed && transform.position.y > m_spawnPosition)
        {
            Vector3 sinking = transform.position;
            sinking.y -= m_sinkingSpeed * Time.deltaTime;
            transform.position = sinking;
        }
    }
}
