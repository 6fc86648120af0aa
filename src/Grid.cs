/*
 * A rectangular integer grid on the XZ plane with an origin and a cell size. The constructor
 * allocates width by height zeros and draws red cell outlines with a very long lifetime for
 * debugging. World positions map to cells by subtracting the origin, dividing by the cell size and
 * flooring. Writes outside the grid are ignored, and reads outside it return -1.
 */
using UnityEngine;

public class Grid
{
    private int m_width, m_height;
    private float m_cellSize;
    private Vector3 m_origin;
    private int[,] m_gridArray;

    public Grid(int width, int height, Vector3 origin, float cellSize = 1f)
    {
        m_width = width;
        m_height = height;
        m_origin = origin;
        m_cellSize = cellSize;
        m_gridArray = new int[width, height];

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // Each cell draws all four edges, so edges shared between cells are drawn twice.
                Debug.DrawLine(GetWorldPosition(x, y), GetWorldPosition(x, y + 1), Color.red, 9999999f);
                Debug.DrawLine(GetWorldPosition(x, y), GetWorldPosition(x + 1, y), Color.red, 9999999f);
                Debug.DrawLine(GetWorldPosition(x + 1, y), GetWorldPosition(x + 1, y + 1), Color.red, 9999999f);
                Debug.DrawLine(GetWorldPosition(x, y + 1), GetWorldPosition(x + 1, y + 1), Color.red, 9999999f);
            }
        }

        Debug.Log(string.Format("Grid: width {0}, height {1}", width, height));
    }

    private Vector3 GetWorldPosition(int x, int y)
    {
        // The grid's y index maps to world z, and world y is always 0 before the origin is added.
        return (new Vector3(x, 0, y) * m_cellSize) + m_origin;
    }

    private void GetXY(Vector3 worldPosition, out int x, out int y)
    {
        worldPosition -= m_origin;
        // Flooring, not truncation, keeps negative offsets outside the grid. With origin 0, cell
        // size 2 and position (5, 0, -1), the result is x 2, y -1, so a read returns -1.
        x = Mathf.FloorToInt(worldPosition.x / m_cellSize);
        y = Mathf.FloorToInt(worldPosition.z / m_cellSize);
    }

    public void SetValue(int x, int y, int value)
    {
        if (x >= 0 && y >= 0 && x < m_width && y < m_height)
        {
            m_gridArray[x, y] = value;
        }
        
        // Logs even when the coordinates were out of range and nothing was written.
        Debug.Log(string.Format("Grid: x {0}, y {1}, value {2}", x, y, value));
    }

    public void SetValue(Vector3 worldPosition, int value)
    {
        int x, y;
        GetXY(worldPosition, out x, out y);
        SetValue(x, y, value);
    }

    public int GetValue(int x, int y)
    {
        if (x >= 0 && y >= 0 && x < m_width && y < m_height)
        {
            return m_gridArray[x, y];
        }
        else
        {
            return -1;
        }
    }

    public int GetValue(Vector3 worldPosition)
    {
        int x, y;
        GetXY(worldPosition, out x, out y);
        return GetValue(x, y);
    }
}
