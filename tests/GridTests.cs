using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The stand-in engine is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GridTests
{
    private static GridHex NewGrid(int width, int height)
    {
        GameObject fog = new GameObject("Fog", typeof(ParticleSystem));
        return new GridHex(width, height, Vector3.zero, new Material(), new Material(), fog.GetComponent<ParticleSystem>(), 1.5f);
    }

    [Fact]
    public void HexNeighboursFollowRowParityAndStopAtTheEdges()
    {
        GridHex grid = NewGrid(10, 8);

        // Even rows reach the column to the left diagonally, odd rows the one to the right.
        Assert.Equal(new HashSet<Vector2Int> { new(3, 4), new(5, 4), new(3, 5), new(4, 5), new(3, 3), new(4, 3) },
            new HashSet<Vector2Int>(grid.GetNeighbours(new Vector2Int(4, 4))));
        Assert.Equal(new HashSet<Vector2Int> { new(3, 3), new(5, 3), new(5, 4), new(4, 4), new(5, 2), new(4, 2) },
            new HashSet<Vector2Int>(grid.GetNeighbours(new Vector2Int(4, 3))));
        Assert.Equal(new HashSet<Vector2Int> { new(1, 0), new(0, 1) }, new HashSet<Vector2Int>(grid.GetNeighbours(Vector2Int.zero)));

        // Two steps: every cell at hex distance 1 or 2, once each.
        List<Vector2Int> twoSteps = grid.GetNeighboursNeighbours(new Vector2Int(4, 3));
        Assert.Equal(18, twoSteps.Count);
        Assert.Equal(18, new HashSet<Vector2Int>(twoSteps).Count);
        Assert.Contains(new Vector2Int(6, 4), twoSteps);
        Assert.DoesNotContain(new Vector2Int(2, 4), twoSteps);
        Assert.Equal(6, grid.GetNeighboursNeighbours(new Vector2Int(9, 7)).Count);
    }

    [Fact]
    public void GetCenterFindsTheNearestCell()
    {
        GridHex grid = NewGrid(10, 8);
        foreach (Vector2Int cell in new[] { new Vector2Int(4, 4), new Vector2Int(4, 3), new Vector2Int(0, 0), new Vector2Int(9, 7) })
        {
            grid.GetCenter(grid.GetWorldPosition(cell) + new Vector3(0.3f, 0, -0.3f), out Vector2Int center);
            Assert.Equal(cell, center);
        }

        // Odd rows sit half a cell to the right of even rows.
        Assert.Equal(grid.GetWorldPosition(new Vector2Int(4, 4)).x + 0.75f, grid.GetWorldPosition(new Vector2Int(4, 3)).x, 3);
        grid.GetCenter(new Vector3(6.9f, 0, 3 * 0.865f * 1.5f), out Vector2Int odd);
        Assert.Equal(new Vector2Int(4, 3), odd);

        // Off the grid the cell reads as out of bounds.
        grid.GetCenter(new Vector3(-3, 0, 0), out Vector2Int outside);
        Assert.Equal(FieldType.OutOfBounds, grid.GetFieldTypeValue(outside));
        Assert.Null(grid.GetTile(outside));
    }
}
