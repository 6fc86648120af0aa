/*
 * Moves a pool of indicator objects, held by the hex grid, onto the tiles around the character
 * whenever the character's position changes. Start gets the GridHex from the GridCreator, then
 * Start and Update both call HighlightTilesInRange. That method rebuilds m_currentHighlights from
 * the tile under the character's neighbours-of-neighbours plus those tiles' adjacent tiles,
 * leaving out the centre tile. Indicators left over after every highlight has one are parked below
 * the scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterJumpDistanceIndicator : MonoBehaviour
{
    [SerializeField] public GridCreator m_hexGrid;
    [SerializeField] public float m_height;

    private GridHex m_grid;
    private List<Vector2Int> m_currentHighlights;
    private Vector3 m_lastCharacterPosition;

    void Start()
    {
        m_grid = m_hexGrid.GetGrid();
        m_currentHighlights = new List<Vector2Int>();
        m_lastCharacterPosition = transform.position;

        HighlightTilesInRange();
    }

    void Update()
    {
        // Recomputes only when the character has moved since the last recompute, so standing still
        // costs one comparison per frame.
        if (m_lastCharacterPosition != transform.position)
        {
            m_lastCharacterPosition = transform.position;
            ClearOutdatedHighlights();
            HighlightTilesInRange();
        }
    }
    
    private void ClearOutdatedHighlights()
    {
        // The list must be emptied before refilling, or the Contains checks and the indicator
        // count would include tiles from the previous position.
        m_currentHighlights.Clear();
    }

    private void HighlightTilesInRange()
    {
        Vector2Int hitTileCenterCoordinates;
        m_grid.GetCenter(transform.position, out hitTileCenterCoordinates);
        
        var neighboursNeighbours = m_grid.GetNeighboursNeighbours(hitTileCenterCoordinates);

        foreach (var neighbour in neighboursNeighbours)
        {
            m_currentHighlights.Add(neighbour);

            foreach (var adjacentTile in m_grid.GetNeighbours(neighbour))
            {
                // Skips tiles that the outer loop adds itself, tiles already added from another
                // neighbour, and the character's own tile.
                if (!neighboursNeighbours.Contains(adjacentTile) &&
                    !m_currentHighlights.Contains(adjacentTile) &&
                    adjacentTile != hitTileCenterCoordinates)
                {
                    m_currentHighlights.Add(adjacentTile);
                }
            }
        }

        // Indicators are handed out in list order. If there are more highlights than indicators,
        // the extra tiles get none.
        for (int i = 0; i < m_grid.TileInJumpDistanceIndicators.Count; i++)
        {
            if (i < m_currentHighlights.Count)
            {
                Vector3 neighboursTilePosition = m_grid.GetTile(m_currentHighlights[i]).transform.position;
                m_grid.TileInJumpDistanceIndicators[i].transform.position = new Vector3(neighboursTilePosition.x,
                    m_height, neighboursTilePosition.z);
            }
            else
            {
                // Unused indicators are moved to y -30 instead of being disabled.
                m_grid.TileInJumpDistanceIndicators[i].transform.position = new Vector3(0, -30f, 0);
            }
        }
    }
}
