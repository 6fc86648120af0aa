/*
 * Bobs the object around its starting height with a sine of game time, amplitude 0.5 and speed 1.
 */
using UnityEngine;

public class CollectiblesHover : MonoBehaviour
{
    float m_initialYPosition;
    private const float m_speed = 1f;
    private const float m_height = 0.5f;
    void Start()
    {
        m_initialYPosition = transform.position.y;
    }
    
    void Update()
    {
        // With speed 1, one full up-and-down cycle takes 2π, about 6.3 seconds.
        float newY = m_initialYPosition + Mathf.Sin(m_speed * Time.time) * m_height;
        transform.position = new Vector3(transform.position.x, newY, transform.position.z); 
    }
}
