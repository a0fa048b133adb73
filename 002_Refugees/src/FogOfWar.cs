/*
 * Covers the map with a layer of cloud tiles hovering above it and uncovers them as cells are
 * revealed. GenerateFogOfWar allocates the tile arrays and lets a subclass place tiles through
 * CreateFogTile in FillFogOfWar. It then styles those tiles. All tiles share one mesh built in
 * Awake; the mesh is rebuilt, along with the material and rotations, whenever the good-clouds
 * setting changes. Subclasses' ClearView moves tiles from availableTiles onto fadeBlackQueue and
 * records them in info.maskedLocations, so a kept info hides those tiles on the next generation.
 * UpdateView then fades or hides the queued tiles and announces the change to the world event
 * group.
 */
using Refugees;
using Game = Refugees.Game;
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Common.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public abstract class FogOfWar : MonoBehaviour, IListener
{
    /// <summary>
    /// Cached by GetInstance and left null until its first call.
    /// </summary>
    private static FogOfWar instance;
    /// <summary>
    /// Both arrays are indexed [x, z] over the map only, not the border. allTiles keeps every
    /// in-map tile. availableTiles keeps only those still covering their cell, and a slot is nulled
    /// when its tile is cleared.
    /// </summary>
    protected GameObject[,] allTiles;
    protected GameObject[,] availableTiles;
    public float height = 200;
    public Material goodCloudsMaterial;
    public Material badCloudsMaterial;
    public Color color;
    public int width;
    public int length;
    public Vector3 tileScale = Vector3.one;
    public int borderWidth = 3;
    public float yOffset = 10;
    public float scaleOffset = .15f;
    public float rotationOffset = 15;
    public Vector3 offset;
    /// <summary>
    /// Tiles taken out of availableTiles by ClearView, waiting for UpdateView. They are popped
    /// newest first.
    /// </summary>
    protected Stack<GameObject> fadeBlackQueue = new Stack<GameObject>();
    public FogOfWarInfo info;

    /// <summary>
    /// Holds every tile CreateFogTile made, border ones included, so refreshes and fades reach each
    /// renderer.
    /// </summary>
    protected Dictionary<GameObject, Renderer> tilesRenderers = new Dictionary<GameObject, Renderer>();
    /// <summary>
    /// World x and z of each in-map tile, offset included, keyed by cell. ClearView measures reveal
    /// distances between these.
    /// </summary>
    protected Dictionary<IntVector2, Vector2> storedTransformPositions = new Dictionary<IntVector2, Vector2>();
    /// <summary>
    /// Fade target: white with zero alpha.
    /// </summary>
    protected Color fadeColor = new Color(1, 1, 1, 0);
    protected Mesh tileMesh;

    private void RefreshTileMesh()
    {
        // Cleared first so the new vertex set is not checked against the old triangle indices when
        // the vertex count changes.
        tileMesh.Clear();
        // Every tile's MeshFilter shares tileMesh, so rebuilding it reshapes all tiles at once.
        if (Game.SETTINGS.goodClouds)
        {
            float halfTileScaleX = tileScale.x / 2;
            float halfTileScaleY = tileScale.y / 2;
            // A quad tileScale.x by tileScale.y, centred on the origin in the local XY plane.
            // Tiles are turned 90 degrees about X so it lies flat.
            tileMesh.vertices = new Vector3[]
            {
                new Vector3(-halfTileScaleX, halfTileScaleY, 0),
                new Vector3(-halfTileScaleX, -halfTileScaleY, 0),
                new Vector3(halfTileScaleX, -halfTileScaleY, 0),
                new Vector3(halfTileScaleX, halfTileScaleY, 0)
            };
            tileMesh.uv = new Vector2[]
            {
                new Vector2(0, 1),
                new Vector2(0, 0),
                new Vector2(1f, 0),
                new Vector2(1f, 1),
            };
            tileMesh.triangles = new int[]
            {
                0,1,2,
                0,2,3
            };
        }
        else
        {
            HexMaker.MakeHexagon(Vector3.zero, out Vector3[] vertices, out int[] tris, out Vector2[] uvs);
            tileMesh.vertices = vertices;
            tileMesh.uv = uvs;
            tileMesh.triangles = tris;
        }
        // Bounds are used for culling, so they must follow the new vertices.
        tileMesh.RecalculateBounds();
    }

    private void RefreshMaterials()
    {
        // Assigning sharedMaterial swaps the material without per-renderer copies. Per-tile colour
        // stays in each renderer's property block.
        Material mat = Game.SETTINGS.goodClouds ? goodCloudsMaterial : badCloudsMaterial;
        foreach (KeyValuePair<GameObject, Renderer> kvp in tilesRenderers)
        {
            Renderer rend = kvp.Value;
            rend.sharedMaterial = mat;
        }
    }

    private void RefreshTiles()
    {
        // Good clouds get a fresh random spin of up to rotationOffset degrees either way;
        // otherwise every tile is squared up.
        if (Game.SETTINGS.goodClouds)
        {
            foreach (KeyValuePair<GameObject, Renderer> kvp in tilesRenderers)
            {
                GameObject tile = kvp.Key;
                tile.transform.eulerAngles = new Vector3(90, 0, UnityEngine.Random.Range(-rotationOffset, rotationOffset));
            }
        }
        else
        {
            foreach (KeyValuePair<GameObject, Renderer> kvp in tilesRenderers)
            {
                GameObject tile = kvp.Key;
                tile.transform.eulerAngles = new Vector3(90, 0, 0);
            }
        }
    }

    void OnEnable()
    {
        MessageSystem.RegisterListener(Game.EVENT_GROUPS.UI_EVENT_GROUP, this);
    }

    void OnDisable()
    {
        MessageSystem.UnregisterListener(Game.EVENT_GROUPS.UI_EVENT_GROUP, this);
    }

    public void OnNotify(EventID ev)
    {
        // Only the good-clouds setting change is handled; other UI events are ignored.
        if(ev == Game.EVENTS.SETTINGS_GOOD_CLOUDS_CHANGED)
        {
            RefreshTileMesh();
            RefreshMaterials();
            RefreshTiles();
        }
    }

    void Awake()
    {
        // Must exist before any CreateFogTile call, since tiles hold a reference to this one mesh.
        tileMesh = new Mesh();
        RefreshTileMesh();
    }

    public void GenerateFogOfWar()
    {
        // A missing info starts with an empty mask, so every in-map tile begins available.
        if (info == null)
        {
            info = new FogOfWarInfo();
            info.maskedLocations = new List<IntVector2>();
        }
        // Arrays are sized to the map before FillFogOfWar writes into them.
        allTiles = new GameObject[width, length];
        availableTiles = new GameObject[width, length];
        FillFogOfWar();
        // CreateFogTile always assigns the good-clouds material and a random spin, so these calls
        // bring new tiles in line with the current setting.
        RefreshTileMesh();
        RefreshMaterials();
        RefreshTiles();
    }

    protected abstract void FillFogOfWar();

    protected GameObject CreateFogTile(Vector3 postion, IntVector2 index)
    {
        int x = index.x;
        int y = index.y;
        GameObject r = new GameObject($"tile_{x}x{y}");
        var meshFilter = r.AddComponent<MeshFilter>();
        meshFilter.sharedMesh = tileMesh;
        var renderer2d = r.AddComponent<MeshRenderer>();
        renderer2d.receiveShadows = false;
        renderer2d.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        renderer2d.motionVectors = false;
        MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
        renderer2d.GetPropertyBlock(propertyBlock);
        var col = color;
        // Alpha is forced to 1 for cells with x or y at or below zero, or at or beyond width or
        // length; other tiles keep color's own alpha. Example with width 10: x = -1, 0 and 10 are
        // opaque, x = 5 is not.
        if (x <= 0 || y <= 0 || x >= width || y >= length)
        {
            col.a = 1f;
        }
        propertyBlock.SetColor("_Color", col);
        renderer2d.sharedMaterial = goodCloudsMaterial;
        r.layer = gameObject.layer;
        r.transform.position = new Vector3(postion.x, postion.y, postion.z) + offset;
        r.transform.eulerAngles = new Vector3(90, 0, UnityEngine.Random.Range(-rotationOffset, rotationOffset));
        r.transform.SetParent(transform);
        renderer2d.SetPropertyBlock(propertyBlock);
        tilesRenderers.Add(r, renderer2d);
        return r;
    }

    IEnumerator _fadeTile(GameObject go)
    {
        // The dictionary indexer throws if go was not made by CreateFogTile.
        Renderer renderer = tilesRenderers[go];
        var materialPropertyBlock = new MaterialPropertyBlock();
        renderer.GetPropertyBlock(materialPropertyBlock);
        // The fade starts from the shared color, not from the alpha set per tile in CreateFogTile.
        var startColor = color;
        var tileColor = startColor;
        int colorID = Shader.PropertyToID("_Color");
        float time = 1f;
        float t = 0;
        // Lerps toward transparent over one second of frame time. For example, at t = 0.25 the
        // alpha is 0.75 times color's alpha. The loop exits once t reaches 1, and deactivation
        // then hides the tile whatever its last colour.
        while (t < time)
        {
            tileColor = Color.Lerp(startColor, fadeColor, t / time);
            materialPropertyBlock.SetColor(colorID, tileColor);
            renderer.SetPropertyBlock(materialPropertyBlock);
            t += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        go.SetActive(false);
    }

    public void UpdateView()
    {
        // Drains every tile queued by ClearView. Coroutines cannot run on an inactive object, so
        // when this component is inactive the tiles are hidden at once.
        while (fadeBlackQueue.Count != 0)
        {
            var go = fadeBlackQueue.Pop();
            if(gameObject.activeInHierarchy)
                StartCoroutine(_fadeTile(go));
            else
                go.SetActive(false);
        }
        // Sent even when nothing was queued.
        MessageSystem.Notify(Game.EVENT_GROUPS.WORLD_EVENT_GROUP, Game.EVENTS.FOW_UPDATE);
    }

    public bool IsEmpty(IntVector2 location)
    {
        // True for cells masked at generation or cleared since. Throws for a location outside
        // width by length, and needs GenerateFogOfWar to have run.
        GameObject go = availableTiles[location.x, location.y];
        return go == null;
    }

    public abstract void ClearView(IntVector2 location, int radius, List<IntVector2> mask = null);

    public static FogOfWar GetInstance()
    {
        if (instance == null)
        {
            // FindObjectOfType returns an active FogOfWar in the scene or null. On null, the
            // lookup repeats on the next call.
            instance = FindObjectOfType<FogOfWar>();
        }
        return instance;
    }
}
