/*
 * Holds growable lists of vertices, UVs and triangle indices that Arrow fills as a scratch buffer
 * before copying them into a Unity Mesh. The copy constructor creates new lists with the same
 * contents. Add appends another model's lists and keeps its triangle indices as they are.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshModel
{
    public List<Vector3> array_vertices = new List<Vector3>();
    public List<Vector2> array_uv = new List<Vector2>();
    public List<int> array_triangles = new List<int>();

    public MeshModel()
    {
 
    }

    public MeshModel(MeshModel other)
    {
        this.array_vertices = new List<Vector3>(other.array_vertices);
        this.array_uv = new List<Vector2>(other.array_uv);
        this.array_triangles = new List<int>(other.array_triangles);
    }

    public void add(MeshModel other)
    {
        this.array_vertices.AddRange(other.array_vertices);
        this.array_uv.AddRange(other.array_uv);
        this.array_triangles.AddRange(other.array_triangles);
    }
}
