/*
 * Builds a flat hexagon in the XY plane that fills a one-by-one box offset by position:
 * MakeHexagon hands back the raw arrays, while MakeHexagonMesh puts the same data into a new Mesh.
 */
using UnityEngine;

public static class HexMaker
{
    public static void MakeHexagon(Vector3 position, out Vector3[] vertecies, out int[] triangles, out Vector2[] uv)
    {
        // Corners go clockwise from the left point (0, 0.5): top-left, top-right, right,
        // bottom-right, bottom-left.
        vertecies = new Vector3[]{ new Vector3(0.0f, 0.5f, 0.0f) + position, new Vector3(0.25f , 1.0f, 0.0f) + position,
                                         new Vector3(0.75f, 1.0f, 0.0f) + position, new Vector3(1.0f, 0.5f, 0.0f) + position,
                                         new Vector3(0.75f, 0.0f, 0.0f) + position, new Vector3(0.25f, 0.0f, 0.0f) + position};

        // Three triangles fan out from corner 1 and the fourth is 2-3-4; all wind clockwise as
        // seen from -Z, so that side is the front face.
        triangles = new int[]{1 , 5 , 0 ,
                              1 , 4 , 5 ,
                              1 , 2 , 4 ,
                              2 , 3 , 4 };

        // UVs match the unoffset x and y, so the texture spans the unit box.
        uv = new Vector2[] {new Vector2(0.0f, 0.5f), new Vector2(0.25f , 1.0f),
                             new Vector2(0.75f, 1.0f), new Vector2(1.0f, 0.5f),
                             new Vector2(0.75f, 0.0f), new Vector2(0.25f, 0.0f)};
    }

    public static Mesh MakeHexagonMesh(Vector3 position)
    {
        Mesh hexMesh = new Mesh();

        Vector3[] vertecies = { new Vector3(0.0f, 0.5f, 0.0f) + position, new Vector3(0.25f , 1.0f, 0.0f) + position,
                                         new Vector3(0.75f, 1.0f, 0.0f) + position, new Vector3(1.0f, 0.5f, 0.0f) + position,
                                         new Vector3(0.75f, 0.0f, 0.0f) + position, new Vector3(0.25f, 0.0f, 0.0f) + position};

        int[] triangles = {1 , 5 , 0 ,
                              1 , 4 , 5 ,
                              1 , 2 , 4 ,
                              2 , 3 , 4 };

        Vector2[] uv = {new Vector2(0.0f, 0.5f), new Vector2(0.25f , 1.0f),
                             new Vector2(0.75f, 1.0f), new Vector2(1.0f, 0.5f),
                             new Vector2(0.75f, 0.0f), new Vector2(0.25f, 0.0f)};

        hexMesh.vertices = vertecies;
        hexMesh.triangles = triangles;
        hexMesh.uv = uv;

        // Normals are derived from the winding and point along -Z.
        hexMesh.RecalculateBounds();
        hexMesh.RecalculateNormals();

        return hexMesh;
    }

}
