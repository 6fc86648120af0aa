/*
 * Builds a hollow hexagonal outline mesh for one grid cell, with a flat top ring, an outer wall
 * and an inner wall, each made of six quads. Create must run before DrawMesh, because it makes the
 * Mesh, assigns it to the MeshFilter and sets the material. DrawMesh fills m_faces with 18
 * GridFace quads and then merges them into m_mesh. StopFog stops the cell's fog particle system,
 * and RemoveFog calls it when the cell is revealed.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.TopDownEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class HexMeshRenderer : MonoBehaviour
{
    public float cellWidth = 1f;
    public float meshWidth = 0.1f;

    public float height = 10f;

    public ParticleSystem fog;
    public Mesh m_mesh;
    MeshFilter m_meshFilter;
    MeshRenderer m_meshRenderer;
    List<GridFace> m_faces;

    public void Create(Material material)
    {
        m_meshFilter = GetComponent<MeshFilter>();
        m_meshRenderer = GetComponent<MeshRenderer>();

        m_mesh = new Mesh();
        m_mesh.name = "Hex";
        m_meshFilter.mesh = m_mesh;
        m_meshRenderer.material = material;
    }

    public void StopFog() => fog.Stop();

    public void DrawMesh()
    {
        DrawFaces();
        CombineFaces();
    }

    void DrawFaces()
    {
        m_faces = new List<GridFace>();
        // This is the corner radius of a hexagon whose flat-to-flat width is cellWidth, since that
        // width is sqrt(3) times the radius; cellWidth 1 gives about 0.577.
        float radius = Mathf.Sqrt(3) * cellWidth / 3;

        for (int p = 0; p < 6; p++)
        {
            // Top ring: both edges sit at height/2, running from radius minus meshWidth out to
            // radius, so the band is meshWidth wide.
            m_faces.Add(CreateFace(radius - meshWidth, radius, height / 2, height / 2, p));
        }

        for (int p = 0; p < 6; p++)
        {
            // Outer wall, running from +height/2 down to -height/2. Reversing it gives it the
            // opposite winding to the inner wall, so the two walls face opposite ways.
            m_faces.Add(CreateFace(radius, radius, height / 2, -height / 2, p, true));
        }

        for (int p = 0; p < 6; p++)
        {
            m_faces.Add(CreateFace(radius - meshWidth, radius - meshWidth, height / 2, -height / 2, p, false));
        }
    }

    /// <summary>
    /// A and B lie on the inner radius at heightB, and C and D lie on the outer radius at heightA,
    /// spanning from corner point to the next one; corner 5 wraps to 0.
    /// </summary>
    GridFace CreateFace(float innerRad, float outerRad, float heightA, float heightB, int point, bool reverse = false)
    {
        Vector3 pointA = GetPoint(innerRad, heightB, point);
        Vector3 pointB = GetPoint(innerRad, heightB, (point < 5) ? point + 1 : 0);
        Vector3 pointC = GetPoint(outerRad, heightA, (point < 5) ? point + 1 : 0);
        Vector3 pointD = GetPoint(outerRad, heightA, point);

        List<Vector3> vertices = new List<Vector3>() { pointA, pointB, pointC, pointD };
        List<int> triangles = new List<int>() { 0, 1, 2, 2, 3, 0 };
        List<Vector2> uvs = new List<Vector2>() { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };

        // Only the vertex order is reversed while the triangle indices stay the same, so the
        // winding and therefore the facing flip.
        if (reverse)
            vertices.Reverse();

        return new GridFace(vertices, triangles, uvs);
    }

    Vector3 GetPoint(float size, float height, int index)
    {
        // Corner 0 sits at -30 degrees and each later index adds 60, so index 1 is at 30 and index
        // 3 at 150, laid out in the XZ plane.
        float angleDeg = 60 * index - 30;
        float angleRad = Mathf.Deg2Rad * angleDeg;
        return new Vector3((size * Mathf.Cos(angleRad)), height, size * Mathf.Sin(angleRad));
    }

    void CombineFaces()
    {
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        List<Vector2> uvs = new List<Vector2>();

        for (int i = 0; i < m_faces.Count; i++)
        {
            vertices.AddRange(m_faces[i].m_vertices);
            uvs.AddRange(m_faces[i].m_uvs);

            // Each face adds 4 vertices, so face i's indices are shifted by 4*i; face 2's triangle
            // 0,1,2 becomes 8,9,10.
            int offset = 4 * i;
            foreach (int triangle in m_faces[i].m_triangles)
            {
                triangles.Add(triangle + offset);
            }
        }

        // Vertices are assigned before triangles because Unity rejects triangle indices beyond the
        // current vertex count.
        m_mesh.vertices = vertices.ToArray();
        m_mesh.triangles = triangles.ToArray();
        m_mesh.uv = uvs.ToArray();

        m_mesh.RecalculateNormals();
    }
}
