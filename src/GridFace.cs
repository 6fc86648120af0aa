using System.Collections.Generic;
using UnityEngine;

// This class stores the vertices, triangles, and UVs for one specific face of the grid object.
public class GridFace
{
    /// <summary>
    /// Mesh data for one face of a grid object. The lists are kept as passed, not copied.
    /// </summary>
    public List<Vector3> m_vertices;
    public List<int> m_triangles;
    public List<Vector2> m_uvs;

    public GridFace(List<Vector3> corners, List<int> triangles, List<Vector2> uvs)
    {
        m_vertices = corners;
        m_triangles = triangles;
        m_uvs = uvs;
    }

    // Here we set a getter to get with [face.GetCorner(0)] corner number 0.
    public Vector3 GetCorner(int i) { return m_vertices[i]; }
}
