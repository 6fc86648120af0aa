/*
 * Stops fog particle systems on hex tiles near given positions. Start reads the grid, clears
 * around the start position and sweeps five fixed directions from it. NewTileReached clears the
 * tile and its neighbours' neighbours. The parameterless ClearFogInLineOfSight uses the current
 * lookDirection, so callers set lookDirection first, as the movement ability does on landing.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class RemoveFog : MonoBehaviour
{
    [SerializeField] private GameObject player;
    [SerializeField] private GameObject startPosition;
    [SerializeField] private GridCreator gridCreator;
    [SerializeField] private int fogClearDistance = 3;

    private GridHex grid;
    public Vector3 lookDirection;

    // Start is called before the first frame update
    void Start()
    {
        grid = gridCreator.GetGrid();
        NewTileReached(startPosition.transform.position);
        // These five sweeps only cover directions with z of zero or more.
        lookDirection = new Vector3(1, 0, 1);
        ClearFogInLineOfSight(startPosition.transform.position);
        lookDirection = new Vector3(1, 0, 0);
        ClearFogInLineOfSight(startPosition.transform.position);
        lookDirection = new Vector3(-1, 0, 0);
        ClearFogInLineOfSight(startPosition.transform.position);
        lookDirection = new Vector3(-1, 0, 1);
        ClearFogInLineOfSight(startPosition.transform.position);
        lookDirection = new Vector3(0, 0, 1);
        ClearFogInLineOfSight(startPosition.transform.position);
    }

    public void NewTileReached() => NewTileReached(player.transform.position);

    public void NewTileReached(Vector3 position)
    {
        grid.GetCenter(position, out Vector2Int tileCoord);
        RemoveFogOfTile(tileCoord);
        RemoveFogAroundTile(position, true);
    }

    void RemoveFogAroundTile(Vector3 position, bool neighboursNeighbours = false)
    {
        grid.GetCenter(position, out Vector2Int tile);
        var tiles = neighboursNeighbours ? grid.GetNeighboursNeighbours(tile) : grid.GetNeighbours(tile);
        foreach (var item in tiles)
        {
            RemoveFogOfTile(item);
        }
    }

    void RemoveFogOfTile(Vector2Int tile)
    {
        GameObject tileObject = grid.GetTile(tile);
        // Tiles with no object, no HexMeshRenderer or a disabled renderer are skipped.
        HexMeshRenderer hex = tileObject?.GetComponent<HexMeshRenderer>();
        if (hex != null && hex.enabled)
        {
            hex.StopFog();
        }
    }

    public void ClearFogInLineOfSight()
    {
        // lookDirection is turned 90 degrees in the XZ plane and scaled to 1.5 cells, giving two
        // parallel sweeps, one on each side. Direction (1,0,0) gives an offset of (0,0,1) times
        // 1.5 cell sizes.
        Vector3 lookVector = new Vector3(-lookDirection.normalized.z, lookDirection.normalized.y, lookDirection.normalized.x) * grid.GetCellSize() * 1.5f;
        ClearFogInLineOfSight(player.transform.position + lookVector);
        ClearFogInLineOfSight(player.transform.position - lookVector);//So it clears it a bit more to the side, looks realistic af
    }

    public void ClearFogInLineOfSight(Vector3 current)
    {
        // Each step is one cell along lookDirection.
        Vector3 lookVector = (lookDirection.normalized * grid.GetCellSize() * fogClearDistance) / fogClearDistance;

        // The starting point is cleared first, so the loop covers fogClearDistance + 1 positions;
        // the default of 3 clears four rings.
        RemoveFogAroundTile(current, true);
        for (int i = 0; i < fogClearDistance; i++)
        {
            Debug.DrawLine(current, current + lookVector, Color.black, 3f);
            current += lookVector;
            RemoveFogAroundTile(current, true);
        }
    }
}
