/*
 * Builds a hex-tile level on wake: it creates the GridHex, moves two corner markers onto its first
 * and last cells, and stamps the start and end islands with reserved cells around them. It then
 * fills randomly drawn EmptySpot cells with single islands or rocks and with island or rock
 * clusters. Each placement writes a FieldType before the next draw, so later draws skip used and
 * reserved cells. SpawnArrows receives the start island position and the end island object, and
 * the child CollectiblesHandler is told creation is finished only after all placement.
 */
using System;
using UnityEngine;

public class GridCreator : MonoBehaviour
{
    private const int m_xTileAmount = 63;
    private int m_yTileAmount = 54;

    [SerializeField]
    private float m_seperatorWidth = 0.01f;
    [SerializeField]
    private float m_seperatorHeight = 0.1f;
    private const float m_tileSize = 1.5f;
    private const int m_minObjectPercentage = 9;
    private const int m_maxObjectPercentage = 14;
    private const int m_maxCollectiblesAmount = 4;

    [SerializeField]
    private GameObject m_island;
    [SerializeField]
    private GameObject m_rocks;
    [SerializeField]
    private GameObject m_startPlatform;
    [SerializeField]
    private GameObject m_endPlatform;
    [SerializeField]
    private GameObject m_player;

    [SerializeField]
    private GameObject m_bottomLeftCorner;
    [SerializeField]
    private GameObject m_topRightCorner;

    [SerializeField]
    private GameObject m_arrowSpawner;

    [SerializeField]
    private Material m_hexagonMaterial;
    [SerializeField]
    private Material m_highlightMaterial;
    [SerializeField]
    private ParticleSystem m_fogEffect;
    private Vector3 m_rocksSpawnOffset = new Vector3(-0.1f, 0, -0.158f);

    /// <summary>
    /// Exclusive upper bound of the collectible roll. Starting at 2 gives a 1 in 2 chance, and each
    /// spawn adds m_maxCollectiblesAmount, so later odds are 1 in 6, 1 in 10, then 1 in 14.
    /// </summary>
    private int m_collectibleSpawnChance = 2;

    public Camera m_Camera;
    private GridHex m_gridHex;

    private void Awake()
    {
        // With 54 rows of 1.5 the z shift is -81 / 2 + 6 = -34.5 from this object's position.
        Vector3 origin = new Vector3(transform.position.x - 47.25f, transform.position.y, transform.position.z - (m_yTileAmount * m_tileSize) / 2 + 6);
        m_gridHex = new GridHex(m_xTileAmount, m_yTileAmount, origin, m_hexagonMaterial, m_highlightMaterial, m_fogEffect, m_tileSize, m_seperatorWidth, m_seperatorHeight);

        PositionCorners();

        // Start and end cells are marked before PlaceObjects, which accepts only EmptySpot cells,
        // so the cells reserved around both islands receive no random objects.
        PlaceStart();
        PlaceEnd();

        PlaceObjects();

        GetComponentInChildren<CollectiblesHandler>().SetFinishedCreatingTrue();
    }

    public GridHex GetGrid()
    {
        return m_gridHex;
    }

    private void PositionCorners()
    {
        m_bottomLeftCorner.transform.position = m_gridHex.GetWorldPosition(Vector2Int.zero);
        m_topRightCorner.transform.position = m_gridHex.GetWorldPosition(new Vector2Int(m_xTileAmount - 1, m_yTileAmount - 1));
    }

    /// <summary>
    /// Puts the start island on cell (3,0). Cells (2,0), (4,0), (2,1) and (3,1) become walkable,
    /// while (3,2), (5,0) and (4,2) become EmptySpotWithoutRandomSpawns.
    /// </summary>
    private void PlaceStart()
    {
        Vector2Int startCoord = new(3, 0);
        Vector3 islandPosition = m_gridHex.GetWorldPosition(startCoord);
        // The lift changes only y, so the world-position overload below still resolves to cell
        // (3,0).
        islandPosition.y += m_startPlatform.transform.lossyScale.y / 2;

        Instantiate(m_startPlatform, islandPosition, m_startPlatform.transform.rotation);

        m_gridHex.SetFieldTypeValue(islandPosition, FieldType.WalkableGround);
        m_gridHex.SetFieldTypeValue(new Vector2Int(startCoord.x - 1, startCoord.y), FieldType.WalkableGround);
        m_gridHex.SetFieldTypeValue(new Vector2Int(startCoord.x + 1, startCoord.y), FieldType.WalkableGround);
        m_gridHex.SetFieldTypeValue(new Vector2Int(startCoord.x - 1, startCoord.y + 1), FieldType.WalkableGround);
        m_gridHex.SetFieldTypeValue(new Vector2Int(startCoord.x, startCoord.y + 1), FieldType.WalkableGround);
        m_gridHex.SetFieldTypeValue(new Vector2Int(startCoord.x, startCoord.y + 2), FieldType.EmptySpotWithoutRandomSpawns);
        m_gridHex.SetFieldTypeValue(new Vector2Int(startCoord.x + 2, startCoord.y), FieldType.EmptySpotWithoutRandomSpawns);
        m_gridHex.SetFieldTypeValue(new Vector2Int(startCoord.x + 1, startCoord.y + 2), FieldType.EmptySpotWithoutRandomSpawns);

        m_arrowSpawner.GetComponent<SpawnArrows>().StartIslandPosition = islandPosition;
    }

    private void PlaceEnd()
    {
        Vector2Int endCoord = new Vector2Int(m_xTileAmount - 5, m_yTileAmount - 1);
        Vector3 islandPosition = m_gridHex.GetWorldPosition(endCoord);

        GameObject endIsland = Instantiate(m_endPlatform, islandPosition, m_endPlatform.transform.rotation);

        m_gridHex.SetFieldTypeValue(islandPosition, FieldType.WalkableGround);
        m_gridHex.SetFieldTypeValue(new Vector2Int(endCoord.x + 1, endCoord.y), FieldType.WalkableGround);
        m_gridHex.SetFieldTypeValue(new Vector2Int(endCoord.x - 1, endCoord.y), FieldType.NotWalkableGround);
        m_gridHex.SetFieldTypeValue(new Vector2Int(endCoord.x, endCoord.y - 1), FieldType.WalkableGround);
        m_gridHex.SetFieldTypeValue(new Vector2Int(endCoord.x - 1, endCoord.y - 2), FieldType.EmptySpotWithoutRandomSpawns);
        m_gridHex.SetFieldTypeValue(new Vector2Int(endCoord.x, endCoord.y - 2), FieldType.EmptySpotWithoutRandomSpawns);

        // Odd rows sit half a cell to the right, so the lower diagonal neighbour is at x - 1 under
        // an even row and at x + 1 under an odd one. With 54 rows the end cell is (58,53) on an
        // odd row, so the else branch marks (59,52) walkable and reserves (59,50).
        if (m_yTileAmount % 2 != 0)
        {
            m_gridHex.SetFieldTypeValue(new Vector2Int(endCoord.x - 1, endCoord.y - 1), FieldType.WalkableGround);
            m_gridHex.SetFieldTypeValue(new Vector2Int(endCoord.x, endCoord.y - 3), FieldType.EmptySpotWithoutRandomSpawns);
        }
        else
        {
            m_gridHex.SetFieldTypeValue(new Vector2Int(endCoord.x + 1, endCoord.y - 1), FieldType.WalkableGround);
            m_gridHex.SetFieldTypeValue(new Vector2Int(endCoord.x + 1, endCoord.y - 3), FieldType.EmptySpotWithoutRandomSpawns);
        }

        m_arrowSpawner.GetComponent<SpawnArrows>().EndIsland = endIsland;
    }

    private void PlaceObjects()
    {
        System.Random random = new System.Random();
        // For 63 * 54 = 3402 cells, integer division gives max 476 and min 306. Next's upper bound
        // is exclusive, hence the + 1, so 306 to 476 cells are filled.
        int maxObjects = m_xTileAmount * m_yTileAmount * m_maxObjectPercentage / 100;
        int minObjects = m_xTileAmount * m_yTileAmount * m_minObjectPercentage / 100;
        int objectAmount = random.Next(minObjects, maxObjects + 1);

        for (int index = 0; index < objectAmount; index++)
        {
            // (-1,-1) is out of bounds and reads as OutOfBounds, so at least one random cell is
            // always drawn; drawing stops only on an EmptySpot cell.
            Vector2Int currentPosition = new Vector2Int(-1, -1);
            while (m_gridHex.GetFieldTypeValue(currentPosition) != FieldType.EmptySpot)
            {
                int randomX = random.Next(0, m_xTileAmount);
                int randomY = random.Next(0, m_yTileAmount);
                currentPosition = new Vector2Int(randomX, randomY);
            }

            Vector3 tileCenter = m_gridHex.GetWorldPosition(currentPosition);
            // A 0 (1 in 3) places one object, island or rock with equal odds. Otherwise a roll of
            // 0 to 3 picks an island cluster on 0 or 2, which is passed on as its arrangement, or
            // a rock cluster on 1 or 3.
            int objectSize = random.Next(0, 3);

            if (objectSize == 0)
            {
                objectSize = random.Next(0, 2);

                GameObject prefab = null;
                if (objectSize == 0)
                {
                    prefab = m_island;
                    tileCenter.y += m_island.transform.lossyScale.y / 2;

                    m_gridHex.SetFieldTypeValue(currentPosition, FieldType.WalkableGround);
                    ChanceToSpawnCollectible(random, tileCenter);
                }
                else
                {
                    prefab = m_rocks;
                    tileCenter += m_rocksSpawnOffset;
                    m_gridHex.SetFieldTypeValue(currentPosition, FieldType.NotWalkableGround);
                }
                Instantiate(prefab, tileCenter, prefab.transform.rotation);
                continue;
            }

            objectSize = random.Next(0, 4);
            if (objectSize == 0 || objectSize == 2)
            {
                // Clusters return the number of cells placed minus one, since the loop's own
                // increment counts the anchor.
                index += PlaceIslandGroups(random, tileCenter, currentPosition, objectSize);
                continue;
            }

            index += PlaceRockGroups(random, tileCenter, currentPosition);
        }
    }

    /// <summary>
    /// A collectible is created only on a roll of 1 and only while fewer than four exist.
    /// </summary>
    private void ChanceToSpawnCollectible(System.Random random, Vector3 tileCenter)
    {
        int collectibleChance = random.Next(0, m_collectibleSpawnChance);
        if (GetComponentInChildren<CollectiblesHandler>().GetCollectiblesTotalAmount() < m_maxCollectiblesAmount && collectibleChance == 1)
        {
            GetComponentInChildren<CollectiblesHandler>().CreateCollectible(tileCenter);
            m_collectibleSpawnChance += m_maxCollectiblesAmount;
        }
    }

    /// <summary>
    /// Places seven island cells around the anchor. Arrangement 2 takes the cells two rows up and
    /// down, plus four in the adjacent rows at x - 2 and x + 1 on even rows or x - 1 and x + 2 on
    /// odd rows. Otherwise it takes x ± 2 in the same row and x ± 1 two rows away. One collectible
    /// roll covers the whole cluster.
    /// </summary>
    private int PlaceIslandGroups(System.Random random, Vector3 tileCenter, Vector2Int tile, int objectArrangement)
    {
        Vector2Int[] tileArray = new Vector2Int[7];
        tileArray[0] = tile;
        if (objectArrangement == 2)
        {
            tileArray[1] = new Vector2Int(tile.x, tile.y - 2);
            tileArray[2] = new Vector2Int(tile.x, tile.y + 2);
            if (tile.y % 2 == 0)
            {
                tileArray[3] = new Vector2Int(tile.x - 2, tile.y - 1);
                tileArray[4] = new Vector2Int(tile.x + 1, tile.y - 1);
                tileArray[5] = new Vector2Int(tile.x - 2, tile.y + 1);
                tileArray[6] = new Vector2Int(tile.x + 1, tile.y + 1);
            }
            else
            {
                tileArray[3] = new Vector2Int(tile.x - 1, tile.y - 1);
                tileArray[4] = new Vector2Int(tile.x + 2, tile.y - 1);
                tileArray[5] = new Vector2Int(tile.x - 1, tile.y + 1);
                tileArray[6] = new Vector2Int(tile.x + 2, tile.y + 1);
            }
        }
        else
        {
            tileArray[1] = new Vector2Int(tile.x - 2, tile.y);
            tileArray[2] = new Vector2Int(tile.x + 2, tile.y);
            tileArray[3] = new Vector2Int(tile.x - 1, tile.y - 2);
            tileArray[4] = new Vector2Int(tile.x + 1, tile.y - 2);
            tileArray[5] = new Vector2Int(tile.x - 1, tile.y + 2);
            tileArray[6] = new Vector2Int(tile.x + 1, tile.y + 2);
        }

        tileCenter.y += m_island.transform.lossyScale.y / 2;
        ChanceToSpawnCollectible(random, tileCenter);
        return SpawnGameObjectGroup(tileArray, tileCenter, m_island);
    }

    /// <summary>
    /// Places five rock cells along a random walk. Each step goes to one of the six hex neighbours
    /// of the walk's current cell, with the diagonal column at x - 1 on even rows and x + 1 on odd
    /// rows. A step onto a cell already in usedTiles is rolled again, but currentTile has already
    /// moved there, so the walk continues from it. Off-grid cells are dropped later in
    /// SpawnGameObjectGroup.
    /// </summary>
    private int PlaceRockGroups(System.Random random, Vector3 tileCenter, Vector2Int currentTile)
    {
        Vector2Int[] rockTiles = new Vector2Int[5];
        Vector2Int[] usedTiles = new Vector2Int[5];
        rockTiles[0] = currentTile;
        usedTiles[0] = currentTile;

        for (int i = 1; i < 5; i++)
        {
            do
            {
                int neighbourX = currentTile.y % 2 == 0 ? currentTile.x - 1 : currentTile.x + 1;
                switch (random.Next(0, 6))
                {
                    case 0:
                        rockTiles[i] = new Vector2Int(neighbourX, currentTile.y + 1);
                        break;
                    case 1:
                        rockTiles[i] = new Vector2Int(currentTile.x, currentTile.y + 1);
                        break;
                    case 2:
                        rockTiles[i] = new Vector2Int(currentTile.x - 1, currentTile.y);
                        break;
                    case 3:
                        rockTiles[i] = new Vector2Int(currentTile.x + 1, currentTile.y);
                        break;
                    case 4:
                        rockTiles[i] = new Vector2Int(neighbourX, currentTile.y - 1);
                        break;
                    case 5:
                        rockTiles[i] = new Vector2Int(currentTile.x, currentTile.y - 1);
                        break;

                }
                currentTile = rockTiles[i];
            }
            while (Array.Exists(usedTiles, element => element == currentTile));

            usedTiles[i] = currentTile;
        }

        tileCenter += m_rocksSpawnOffset;
        return SpawnGameObjectGroup(rockTiles, tileCenter, m_rocks);
    }

    /// <summary>
    /// Places prefab on each in-bounds cell that is still EmptySpot, and anchorOffset carries the
    /// anchor's lift or rock offset to every cell. For example, a seven-cell cluster with two cells
    /// off the grid places 5 and returns 4.
    /// </summary>
    private int SpawnGameObjectGroup(Vector2Int[] tileArray, Vector3 tileCenter, GameObject prefab)
    {
        int result = 0;
        Vector3 anchorOffset = tileCenter - m_gridHex.GetWorldPosition(tileArray[0]);
        foreach (Vector2Int tile in tileArray)
        {
            if (tile.x >= 0 && tile.x < m_xTileAmount && tile.y >= 0 && tile.y < m_yTileAmount && m_gridHex.GetFieldTypeValue(tile) == FieldType.EmptySpot)
            {
                FieldType fieldType = prefab == m_island ? FieldType.WalkableGround : FieldType.NotWalkableGround;

                result++;
                m_gridHex.SetFieldTypeValue(tile, fieldType);
                Vector3 tilePosition = m_gridHex.GetWorldPosition(tile) + anchorOffset;
                Instantiate(prefab, tilePosition, prefab.transform.rotation);
            }
        }

        return --result;
    }
}
