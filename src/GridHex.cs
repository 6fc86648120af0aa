/*
 * Holds a width by height hex grid in offset rows, where odd rows are shifted half a cell along x,
 * and pairs each cell's FieldType with its tile GameObject. The constructor spawns one mesh tile
 * per cell, each with its own fog copy, then a fixed set of highlight tiles around cell (6,6).
 * GetWorldPosition maps cells to world space, and GetCenter inverts it by rounding and then
 * checking the six neighbours. The Vector3 overloads of the field and tile accessors go through
 * GetCenter. Cells outside the grid are ignored on write and read as OutOfBounds or null.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridHex
{
    private int m_width;
    private int m_height;
    private float m_cellSize;
    private float m_separatorHeight;
    private Vector3 m_origin;
    private (FieldType gridItem, GameObject gameObject)[,] m_gridArray;
    private const float m_ZPositionMultiplier = 0.865f;
    /// <summary>
    /// Highlight tiles built around cell (6,6). They are separate objects, not stored in
    /// m_gridArray, so GetTile never returns them.
    /// </summary>
    public List<GameObject> TileInJumpDistanceIndicators { get; private set; }

    public GridHex(int width, int height, Vector3 origin, Material gridMaterial, Material highlightMaterial, ParticleSystem fogEffect, float cellSize = 1, float separatorWidth = 0.01f, float separatorHeight = 0.1f)
    {
        m_width = width;
        m_height = height;
        m_origin = origin;
        m_cellSize = cellSize;
        m_separatorHeight = separatorHeight;
        TileInJumpDistanceIndicators = new List<GameObject>();
        m_gridArray = new (FieldType, GameObject)[width, height];
        float cellH = Mathf.Sqrt(3) * cellSize / 6;

        //Set grid ground fields
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                GameObject hexagon = CreateTile(new Vector2Int(x, y), cellH, gridMaterial, separatorWidth, false, fogEffect);
                m_gridArray[x, y].gameObject = hexagon;
            }
        }
        // Every ground tile holds its own instantiated copy, so the passed-in template is
        // deactivated after the loop.
        fogEffect.gameObject.SetActive(false);

        //Set grid field highlight for movement range
        Vector2Int highlightCenter = new Vector2Int(6, 6);
        // The highlight set is the in-bounds cells listed by GetNeighboursNeighbours for (6,6). It
        // is followed by every in-bounds neighbour of those cells that is not yet in either list
        // and is not (6,6) itself, and the Contains checks keep each cell once.
        List<Vector2Int> firstHighlight = GetNeighboursNeighbours(highlightCenter);
        List<Vector2Int> neighboursNeighboursList = new List<Vector2Int>();
        foreach (var item in firstHighlight)
        {
            neighboursNeighboursList.Add(item);
            foreach (var item2 in GetNeighbours(item))
            {
                if (!firstHighlight.Contains(item2) && !neighboursNeighboursList.Contains(item2) && item2 != highlightCenter)
                    neighboursNeighboursList.Add(item2);
            }
        }

        for (int i = 0; i < neighboursNeighboursList.Count; i++)
        {
            GameObject hexagon = CreateTile(neighboursNeighboursList[i], cellH, highlightMaterial, 0.025f, true, fogEffect);
            float padding = 0.015f;
            // Highlights get separator width 0.025 and are widened by 0.015 in x and z over a
            // ground tile.
            hexagon.transform.localScale = new Vector3(hexagon.transform.localScale.x + padding, hexagon.transform.localScale.y, hexagon.transform.localScale.z + padding);

            TileInJumpDistanceIndicators.Add(hexagon);
        }
    }

    /// <summary>
    /// Creates an object named by its cell and builds its HexMeshRenderer mesh with the given
    /// material and separator sizes. Ground tiles also get a fog copy 1.5 units above the tile
    /// centre.
    /// </summary>
    private GameObject CreateTile(Vector2Int tilePosition, float cellH, Material material, float separatorWidth, bool isHighlight, ParticleSystem fogEffect)
    {
        Vector3 worldPosition = GetWorldPosition(tilePosition);

        GameObject hexagon = new GameObject(isHighlight ? $"Highlight {tilePosition.x}, {tilePosition.y}" : $"Hex {tilePosition.x}, {tilePosition.y}"
            , typeof(HexMeshRenderer));
        hexagon.transform.position = worldPosition;
        HexMeshRenderer renderer = hexagon.GetComponent<HexMeshRenderer>();
        renderer.cellWidth = m_cellSize;
        renderer.meshWidth = separatorWidth;
        renderer.height = m_separatorHeight;
        renderer.Create(material);
        renderer.DrawMesh();
        if (!isHighlight)
        {
            GameObject fog = UnityEngine.Object.Instantiate(fogEffect.gameObject);
            renderer.fog = fog.GetComponent<ParticleSystem>();

            fog.transform.SetParent(hexagon.transform);
            fog.transform.position = new Vector3(worldPosition.x, worldPosition.y + 1.5f, worldPosition.z);
        }

        return hexagon;
    }

    /// <summary>
    /// x is column times cell size, z is row times 0.865 times cell size, and odd rows add half a
    /// cell to x. With cell size 1.5, cell (2,3) lands at (3.75, 0, 3.8925) from the origin.
    /// </summary>
    public Vector3 GetWorldPosition(Vector2Int center)
    {
        return new Vector3(center.x, 0, center.y * m_ZPositionMultiplier) * m_cellSize //x and z distance between one tile center to the next
                + m_origin
                + ((Mathf.Abs(center.y) % 2 == 1) ? new Vector3(m_cellSize / 2f, 0, 0) : Vector3.zero); // add offset to make hexagon placed correctly
    }

    // This function gets each neighbour of the given position and proves which one is the closest. This tile is the value that's outgoing.
    public void GetCenter(Vector3 worldPosition, out Vector2Int center)
    {
        center = Vector2Int.zero;
        
        // The first guess undoes GetWorldPosition by rounding. With cell size 1.5, an offset of
        // (3.8, 0, 3.9) gives z 3.9 / 0.865 / 1.5 ≈ 3.006, so row 3, which is odd; x 3.8 / 1.5 -
        // 0.5 ≈ 2.03 then gives column 2.
        Vector3 offsetPosition = worldPosition - m_origin; //set 0, 0 as origin
        float x = offsetPosition.x / m_cellSize;
        float z = offsetPosition.z * (1.0f / m_ZPositionMultiplier);

        center.y = Mathf.RoundToInt(z / m_cellSize);

        bool oddYPosition = center.y % 2 == 1;
        center.x = Mathf.RoundToInt(x - ((oddYPosition) ? 0.5f : 0));

        Vector3Int center3D = new Vector3Int(center.x, 0, center.y);
        List<Vector3Int> neighbours = new List<Vector3Int>();

        neighbours.Add(center3D + new Vector3Int(-1, 0, 0));
        neighbours.Add(center3D + new Vector3Int(1, 0, 0));

        neighbours.Add(center3D + new Vector3Int((oddYPosition) ? 1 : -1, 0, 1));
        neighbours.Add(center3D + new Vector3Int(0, 0, 1));

        neighbours.Add(center3D + new Vector3Int((oddYPosition) ? 1 : -1, 0, -1));
        neighbours.Add(center3D + new Vector3Int(0, 0, -1));

        Vector3Int centerToReturn = center3D;
        // Rounding picks a rectangular cell, so each of the six neighbours replaces the guess when
        // it is strictly closer; ties keep the earlier cell. The y of worldPosition adds the same
        // amount to every distance, so it does not change which cell wins. Neighbours are not
        // bounds-checked, so a point just off the grid can yield a cell outside it.
        foreach (Vector3Int coord in neighbours)
        {
            if (Vector3.Distance(worldPosition, GetWorldPosition(new Vector2Int(coord.x, coord.z))) < Vector3.Distance(worldPosition, GetWorldPosition(new Vector2Int(centerToReturn.x, centerToReturn.z))))
            {
                centerToReturn = coord;
            }
        }

        center.x = centerToReturn.x;
        center.y = centerToReturn.z;
    }

    /// <summary>
    /// Runs the same search as the overload above, and also returns in center2 a cell whose
    /// distance is within 0.1 of the chosen one, or Vector2Int.zero when none is found. A later,
    /// clearly closer winner resets it to zero.
    /// </summary>
    public void GetCenter(Vector3 worldPosition, out Vector2Int center, out Vector2Int center2)
    {
        center = Vector2Int.zero;

        Vector3 offsetPosition = worldPosition - m_origin; //set 0, 0 as origin
        float x = offsetPosition.x / m_cellSize;
        float z = offsetPosition.z * (1.0f / m_ZPositionMultiplier);


        center.y = Mathf.RoundToInt(z / m_cellSize);

        bool oddYPosition = center.y % 2 == 1;
        center.x = Mathf.RoundToInt(x - ((oddYPosition) ? 0.5f : 0));

        Vector3Int center3D = new Vector3Int(center.x, 0, center.y);
        List<Vector3Int> neighbours = new List<Vector3Int>();

        neighbours.Add(center3D + new Vector3Int(-1, 0, 0));
        neighbours.Add(center3D + new Vector3Int(1, 0, 0));

        neighbours.Add(center3D + new Vector3Int((oddYPosition) ? 1 : -1, 0, 1));
        neighbours.Add(center3D + new Vector3Int(0, 0, 1));

        neighbours.Add(center3D + new Vector3Int((oddYPosition) ? 1 : -1, 0, -1));
        neighbours.Add(center3D + new Vector3Int(0, 0, -1));

        Vector3Int centerToReturn = center3D;

        center2 = Vector2Int.zero;
        foreach (Vector3Int coord in neighbours)
        {
            float distance = Vector3.Distance(worldPosition, GetWorldPosition(new Vector2Int(coord.x, coord.z)));
            float distance2 = Vector3.Distance(worldPosition, GetWorldPosition(new Vector2Int(centerToReturn.x, centerToReturn.z)));

            if (distance < distance2)
            {
                // A replaced best cell within 0.1 stays as the second cell.
                center2 = Mathf.Abs(distance - distance2) < 0.1f ? new Vector2Int(centerToReturn.x, centerToReturn.z) : Vector2Int.zero;
                centerToReturn = coord;
            }
            else if (Mathf.Abs(distance - distance2) < 0.1f)
            {
                // A candidate that is not closer but lies within 0.1 of the current best becomes
                // the second cell, replacing any earlier one.
                center2.x = coord.x;
                center2.y = coord.z;
            }
        }
        center.x = centerToReturn.x;
        center.y = centerToReturn.z;
    }

    /// <summary>
    /// Diagonal neighbours use x + 1 on odd rows and x - 1 on even rows; for example, (6,6) gives
    /// (5,6), (7,6), (5,7), (6,7), (5,5) and (6,5). Off-grid cells are removed, so edge cells
    /// return fewer than six.
    /// </summary>
    public List<Vector2Int> GetNeighbours(Vector2Int coord)
    {
        List<Vector2Int> neighboursList = new List<Vector2Int>();
        neighboursList.Add(coord + new Vector2Int(-1, 0));
        neighboursList.Add(coord + new Vector2Int(1, 0));

        neighboursList.Add(coord + new Vector2Int((coord.y % 2 == 1) ? 1 : -1, 1));
        neighboursList.Add(coord + new Vector2Int(0, 1));

        neighboursList.Add(coord + new Vector2Int((coord.y % 2 == 1) ? 1 : -1, -1));
        neighboursList.Add(coord + new Vector2Int(0, -1));

        return neighboursList.FindAll(neighbour => neighbour.x >= 0 && neighbour.x < m_width && neighbour.y >= 0 && neighbour.y < m_height);
    }

    /// <summary>
    /// Lists 18 offsets before bounds filtering. Only the ±2 columns in rows y ± 1 depend on row
    /// parity; the rest are fixed.
    /// </summary>
    public List<Vector2Int> GetNeighboursNeighbours(Vector2Int coord)
    {
        List<Vector2Int> neighboursList = new List<Vector2Int>();
        neighboursList.Add(coord + new Vector2Int(-1, 0));
        neighboursList.Add(coord + new Vector2Int(-2, 0));
        neighboursList.Add(coord + new Vector2Int(1, 0));
        neighboursList.Add(coord + new Vector2Int(2, 0));

        neighboursList.Add(coord + new Vector2Int(0, 1));
        neighboursList.Add(coord + new Vector2Int(1, 1));
        neighboursList.Add(coord + new Vector2Int(-1, 1));

        neighboursList.Add(coord + new Vector2Int((coord.y % 2 == 1) ? 2 : -2, 1));
        neighboursList.Add(coord + new Vector2Int(1, 2));
        neighboursList.Add(coord + new Vector2Int(0, 2));
        neighboursList.Add(coord + new Vector2Int(-1, 2));

        neighboursList.Add(coord + new Vector2Int(0, -1));
        neighboursList.Add(coord + new Vector2Int(1, -1));
        neighboursList.Add(coord + new Vector2Int(-1, -1));

        neighboursList.Add(coord + new Vector2Int((coord.y % 2 == 1) ? 2 : -2, -1));
        neighboursList.Add(coord + new Vector2Int(1, -2));
        neighboursList.Add(coord + new Vector2Int(0, -2));
        neighboursList.Add(coord + new Vector2Int(-1, -2));

        return neighboursList.FindAll(neighbour => neighbour.x >= 0 && neighbour.x < m_width && neighbour.y >= 0 && neighbour.y < m_height);
    }

    /// <summary>
    /// Writes outside the grid are ignored without error.
    /// </summary>
    public void SetFieldTypeValue(Vector2Int center, FieldType groundType)
    {
        if (center.x >= 0 && center.y >= 0 && center.x < m_width && center.y < m_height)
        {
            m_gridArray[center.x, center.y].gridItem = groundType;
        }

    }

    /// <summary>
    /// Resolves the nearest cell with GetCenter first, so a point at any height above a tile works.
    /// </summary>
    public void SetFieldTypeValue(Vector3 worldPosition, FieldType groundType)
    {
        GetCenter(worldPosition, out Vector2Int center);
        SetFieldTypeValue(center, groundType);
    }

    /// <summary>
    /// Returns OutOfBounds for cells outside the grid, which GridCreator uses as its starting value
    /// when drawing cells.
    /// </summary>
    public FieldType GetFieldTypeValue(Vector2Int center)
    {
        if (center.x >= 0 && center.y >= 0 && center.x < m_width && center.y < m_height)
        {
            return m_gridArray[center.x, center.y].gridItem;
        }
        else
        {
            return FieldType.OutOfBounds;
        }
    }

    public FieldType GetFieldTypeValue(Vector3 worldPosition)
    {
        GetCenter(worldPosition, out Vector2Int center);
        return GetFieldTypeValue(center);
    }

    /// <summary>
    /// Returns null outside the grid.
    /// </summary>
    public GameObject GetTile(Vector2Int center)
    {
        if (center.x >= 0 && center.y >= 0 && center.x < m_width && center.y < m_height)
        {
            return m_gridArray[center.x, center.y].gameObject;
        }
        return null;
    }

    public GameObject GetTile(Vector3 worldPosition)
    {
        GetCenter(worldPosition, out Vector2Int center);
        return GetTile(center);
    }

    public float GetCellSize()
    {
        return m_cellSize;
    }
}
