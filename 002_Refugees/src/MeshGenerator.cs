/*
 * Builds Unity meshes from corner points or from a strip of oriented points; the width/height quad
 * overload forwards to the four-corner version, and each builder recomputes normals and bounds
 * after setting vertices and triangles.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MeshGenerator
{
/* 
 *  a ----- d
 *  | \     |
 *  |   \   |
 *  |     \ |
 *  b ----- c
 */
	public static Mesh MakeTriangle(Vector3 a, Vector3 b, Vector3 c)
	{
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[] { a, b, c };
		mesh.triangles = new int[] { 0, 1, 2 };
		mesh.uv = new Vector2[] {
			new Vector2(0, 0),
			new Vector2(0, 1),
			new Vector2(1, 0)
		};

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		return mesh;
	}

	public static Mesh MakeQuad(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
	{
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[] { a, b, c, d };
		// Splits the quad along the a–c diagonal into triangles a,b,c and a,c,d, as in the
		// diagram.
		mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		mesh.uv = new Vector2[] {
			new Vector2(0, 0),
			new Vector2(0, 1),
			new Vector2(1, 1),
			new Vector2(1, 0)
		};

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		return mesh;
	}

	public static Mesh MakeQuad(float width, float height)
	{
		Vector3 a = new Vector3();
		Vector3 b = new Vector3(0,height, 0);
		// Z defaults to zero, so the quad lies in the XY plane.
		Vector3 c = new Vector3(width, height);
		Vector3 d = new Vector3(width, 0);

		return MakeQuad(a, b, c, d);
	}

	public static Mesh MakeLine(float width, Vector2 uv, params OrientedPoint[] points)
	{
		Mesh mesh = new Mesh();

		List<Vector3> verts = new List<Vector3>();
		List<int> indices = new List<int>();
		List<Vector3> normals = new List<Vector3>();
		for (int i = 0; i < points.Length; i++)
		{
			// Each point adds two vertices offset by ±width along its local x, so vertex 2i is
			// left and 2i+1 right.
			verts.Add(points[i].LocalToWorld(new Vector3(-width, 0)));
			verts.Add(points[i].LocalToWorld(new Vector3( width, 0)));

		}
		int start = 0;
		// Each consecutive point pair yields two triangles; three points give six vertices and
		// twelve indices, and fewer than two give none.
		for (int i = 0; i < points.Length - 1; i++)
		{
			indices.Add(start + 0);
			indices.Add(start + 2);
			indices.Add(start + 3);
			indices.Add(start + 0);
			indices.Add(start + 3);
			indices.Add(start + 1);
			start += 2;
		}
		mesh.SetVertices(verts);
		mesh.SetTriangles(indices, 0);
		mesh.SetNormals(normals);
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		return mesh;
	}

}
