/*
 * Lifts the grid tile under the pointer each frame while the first player is not paused. A physics
 * raycast from the pointer finds a world point, GridHex resolves its cell, and only EmptySpot or
 * EmptySpotWithoutRandomSpawns cells are raised. In that cell, the jump-distance highlight tile is
 * preferred over the ground tile. The previous lift is undone before any new one, since only one
 * original height is stored.
 */
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.InputSystem;

public class HexHighlight : ControlledMonoBehaviour
{

    private GridHex m_gridHex;
    public Camera m_Camera;

    private InputAction m_clickPosition;
    private GameObject m_lastHighlight;
    private const float m_heightAddition = 0.2f;
    private float m_originalYPosition;

    [SerializeField]
    private float m_highlightHeight;

    [SerializeField]
    private GameObject m_hexGrid;
    [SerializeField]
    private PlayerInput m_playerInput;

    public override void ControlledStart()
    {
        // GetGrid returns null until GridCreator.Awake has built the grid.
        m_gridHex = m_hexGrid.GetComponent<GridCreator>().GetGrid();
        m_clickPosition = m_playerInput.actions.FindAction("ClickPosition", false);
    }

    public override void ControlledUpdate()
    {
        var playerCondition = LevelManager.Instance.Players[0].ConditionState.CurrentState;

        if (playerCondition == CharacterStates.CharacterConditions.Paused)
            return;

        Vector3 mousePos = m_clickPosition.ReadValue<Vector2>();
        Ray ray = m_Camera.ScreenPointToRay(mousePos);

        if (Physics.Raycast(ray, out RaycastHit hit))
        {
            // Undoing the lift first on every frame keeps a hovered tile from being lifted
            // repeatedly.
            if (m_lastHighlight != null)
               RemoveHighlight();

            var hitFieldType = m_gridHex.GetFieldTypeValue(hit.point);

            if (hitFieldType == FieldType.EmptySpot || hitFieldType == FieldType.EmptySpotWithoutRandomSpawns)
            {
                m_lastHighlight = GetLastHighlight(hit);

                if (m_lastHighlight != null)
                    SetHighlight();
            }
            else
                m_lastHighlight = null;
        }
        else if (m_lastHighlight != null)
        {
            // The pointer left every collider, so the lifted tile is restored.
            RemoveHighlight();
            m_lastHighlight = null;
        }
    }

    /// <summary>
    /// Raises the tile by m_highlightHeight, narrows x and z by 0.025 and adds m_heightAddition to
    /// the y scale. RemoveHighlight subtracts exactly these amounts, so each call must pair with
    /// one removal.
    /// </summary>
    private void SetHighlight()
    {
        m_originalYPosition = m_lastHighlight.transform.position.y;
        m_lastHighlight.transform.position = new Vector3(m_lastHighlight.transform.position.x, m_originalYPosition + m_highlightHeight, m_lastHighlight.transform.position.z);
        m_lastHighlight.transform.localScale = new Vector3(m_lastHighlight.transform.localScale.x - 0.025f, m_lastHighlight.transform.localScale.y + m_heightAddition, m_lastHighlight.transform.localScale.z - 0.025f);
    }

    private void RemoveHighlight()
    {
        m_lastHighlight.transform.position = new Vector3(m_lastHighlight.transform.position.x, m_originalYPosition, m_lastHighlight.transform.position.z);
        m_lastHighlight.transform.localScale = new Vector3(m_lastHighlight.transform.localScale.x + 0.025f, m_lastHighlight.transform.localScale.y - m_heightAddition, m_lastHighlight.transform.localScale.z + 0.025f);
    }

    private GameObject GetLastHighlight(RaycastHit hit)
    {
        foreach (var hexTile in m_gridHex.TileInJumpDistanceIndicators)
        {
            // Matches an indicator when the ground tile at its position is the ground tile at the
            // hit point, meaning both share a cell.
            if (m_gridHex.GetTile(hit.point) == m_gridHex.GetTile(hexTile.transform.position))
            {
                return hexTile;
            }
        }

        // Falls back to the ground tile, which is null off the grid.
        return m_gridHex.GetTile(hit.point);
    }
}
