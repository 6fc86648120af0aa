/*
 * A UI arrow that floats above the player on screen and points toward a goal: its Collectible if
 * one is still set, otherwise EndIslandPosition. Each Update places it over the player's screen
 * point in canvas space, fades its image by distance, computes the goal in the player's local
 * space, and rotates to match. AdaptColor runs before GetGoalPosition, so the fade uses the goal
 * from the previous frame, or the zero vector on the first frame. Start assumes the arrow's
 * grandparent holds the canvas RectTransform and its great-grandparent holds the UI camera.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class DirectionalArrow : MonoBehaviour
{
    public GameObject Collectible { get; set; }
    public Vector3 EndIslandPosition { get; set; }

    private Vector3 m_localSpaceGoalPosition;
    private Vector3 m_worldSpaceGoalPosition;
    private Color m_startColor;
    private Color m_endColor;
    private GameObject m_player;
    private RectTransform m_canvasRectTransform;
    private Camera m_uICamera;
    private const float m_offset = 24.5f;

    public float MaxArrowDistance { get; set; }

    void Start()
    {
        // Resets scale after SetParent, which keeps the world scale by default and so can change
        // the local scale under the canvas.
        transform.localScale = new Vector3(1f, 1f, 1f);
        m_endColor = gameObject.GetComponentInChildren<UnityEngine.UI.Image>().color;
        // Same colour as the prefab's image, with alpha 0.13 for the far end of the fade.
        m_startColor = new Color(m_endColor.r, m_endColor.g, m_endColor.b, 0.13f);
        
        m_canvasRectTransform = transform.parent.transform.parent.GetComponent<RectTransform>();
        m_uICamera = transform.parent.transform.parent.transform.parent.gameObject.GetComponent<Camera>();
    }

    void Update()
    {
        PositionOnPlayer();
        AdaptColor();
        GetGoalPosition();
        RotateTowards();
    }

    private void PositionOnPlayer()
    {
        m_player = LevelManager.Instance.Players[0].gameObject;
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(LevelManager.Instance.Players[0].gameObject.transform.position);
        Vector2 referencePixel;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_canvasRectTransform,
            new Vector2(screenPosition.x, screenPosition.y),
            m_uICamera,
            out referencePixel);

        // Placed 24.5 canvas units above the player's screen point.
        transform.localPosition = new Vector2(referencePixel.x, referencePixel.y + m_offset);
    }

    private void GetGoalPosition()
    {
        // A destroyed collectible compares equal to null in Unity, so the arrow then falls back to
        // EndIslandPosition.
        if (Collectible != null)
        {
            m_localSpaceGoalPosition = LevelManager.Instance.Players[0].gameObject.transform
                .InverseTransformPoint(Collectible.transform.position);
            m_worldSpaceGoalPosition = Collectible.transform.position;
            return;
        }

        m_localSpaceGoalPosition = LevelManager.Instance.Players[0].gameObject.transform.InverseTransformPoint(EndIslandPosition);
        m_worldSpaceGoalPosition = EndIslandPosition;
    }

    private void AdaptColor()
    {
        // A rate of 0 at the goal gives the full colour, and 1 at MaxArrowDistance gives alpha
        // 0.13. Color.Lerp clamps the rate, so anything farther stays at 0.13. For example, 25
        // units with a maximum of 50 gives the midpoint.
        float goalPositionRate = Vector3.Distance(m_worldSpaceGoalPosition, m_player.transform.position) / MaxArrowDistance;
        gameObject.GetComponentInChildren<UnityEngine.UI.Image>().color = Color.Lerp(m_endColor, m_startColor, 
            goalPositionRate);
    }
    
    // RIGHT direction Y rotation
    private void RotateTowards()
    {
        // Atan2(x, z) is the angle from the player's forward axis. A goal straight ahead gives 0
        // and one to the right gives 90, which become 180 and 270 about Z after the offset.
        var direction = Mathf.Atan2(m_localSpaceGoalPosition.x, m_localSpaceGoalPosition.z) * Mathf.Rad2Deg;
        direction += 180;
        transform.localEulerAngles = new Vector3 (0, 180, direction);
    }
}
