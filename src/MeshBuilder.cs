/*
 * Turns the level's tiles into a small set of combined Unity meshes: one MeshFilter per theme
 * material, plus fixed lava, water, three blend and one transparent filter, all children of this
 * object. BuildDynamicMeshes creates those filters and fixes their indices. Tiles are then
 * registered with AddTile and RemoveTile, which mark mesh indices in dirtyMeshes and optionally
 * call BuildMesh. BuildMeshGo counts tiles per mesh on the current layer, sizes vertex buffers,
 * copies each fully visible quad in, and rewrites only the dirty meshes, computing tangents from
 * the same shared buffers. Side faces of materials 0 to 2 go into mesh 3, so this code dirties
 * those four indices together, and FindSeams separately fills the blend meshes with alpha-faded
 * strips where materials of different priority meet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeshBuilder : MonoBehaviour
{
    /// <summary>
    /// Singleton handle set in Awake. BuildMeshGo loops over inst._meshFilter but indexes
    /// this._meshFilter, so both must be the same object for the loops to line up.
    /// </summary>
    public static MeshBuilder inst = null;

    /// <summary>
    /// Polled each frame by Update. Setting it true makes every tile run UpdateQuads and then one
    /// BuildMesh call; Update resets it.
    /// </summary>
    public bool rebuildNow;
    /// <summary>
    /// Only tiles whose _layer equals this value are counted and written into the meshes; change it
    /// through SetCurrentLayer so every mesh gets rebuilt.
    /// </summary>
    public int currentMeshLayer;

    public Vector3 centerOfTiles = Vector3.zero;

    /// <summary>
    /// Every registered tile, in insertion order; the vertex order inside each rebuilt mesh follows
    /// this list.
    /// </summary>
    public List<Tile> _tiles = new List<Tile>();
    /// <summary>
    /// Subset of _tiles whose type is Water, kept in step by AddTile, RemoveTile and
    /// ClearLevelData; SetWaterDirtLayer uses its first entry.
    /// </summary>
    public List<Tile> _waterTiles = new List<Tile>();

    List<Collider> _colliderObscured = new List<Collider>();
    bool obscuredHasChanged = false;
    List<Tile> _tilesObscured = new List<Tile>();

    public MeshFilter transparentMeshPrefab;
    public MeshFilter waterMeshPrefab;

    public MeshFilter lavaMeshPrefab;

    public MeshFilter grassBlendMeshPrefab;
    public MeshFilter dirtBlendMeshPrefab;
    public MeshFilter stoneBlendMeshPrefab;

    public MeshFilter dynamicMeshPrefab;

    /// <summary>
    /// Not part of _meshFilter; its mesh is set only by SetWaterDirtLayer.
    /// </summary>
    public MeshFilter waterDirtLayer;

    public Transform _tilesRoot;

    /// <summary>
    /// Indices into _meshFilter for the fixed filters, -1 until BuildDynamicMeshes assigns them;
    /// while a blend index is still -1, FindSeams logs an error instead of writing.
    /// </summary>
    public int grassBlendMeshID = -1;
    public int dirtBlendMeshID = -1;
    public int stoneBlendMeshID = -1;
    public int lavaMeshID = -1;
    public int waterMeshID = -1;

    /// <summary>
    /// Index-aligned list of render targets: first one slot per theme material (slot index equals
    /// material index, null when skipped), then lava, water, grass blend, dirt blend, stone blend
    /// and transparent in that order. Tile _meshID values index into it and the last slot receives
    /// obscured tiles.
    /// </summary>
    public List<MeshFilter> _meshFilter = new List<MeshFilter>();
    /// <summary>
    /// False while BuildDynamicMeshes rebuilds the filter list; Update does nothing until it is
    /// true.
    /// </summary>
    public bool ready = false;

    public LayerMask maskObscurance = -1;
    bool obscure = false;

    /// <summary>
    /// True from the BuildMesh call until the frame after BuildMeshGo has written its meshes.
    /// </summary>
    public bool isBuilding = false;

    float startTime = 0.0f;

    void Awake()
    {
        inst = this;
        // Keeps the builder's GameObject, and with it the child mesh objects, across scene loads.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Recreates every child MeshFilter from the current theme and the six fixed prefabs, then
    /// derives the fixed indices from the final list length. Tile _meshID values are read as
    /// indices into the result, so it has to be rebuilt whenever the theme's material list changes.
    /// </summary>
    public void BuildDynamicMeshes()
    {
        // Cleared first so Update skips rebuilding while the list is incomplete.
        ready = false;
        _meshFilter.Clear();

        if (transform.childCount > 0)
        {
            // Destroy only takes effect at the end of the frame, so childCount and the child
            // indices stay stable while this loop runs.
            for (int o = 0; o < transform.childCount; o++)
            {
                GameObject go = transform.GetChild(o).gameObject;
                if (go.name != "WaterDirtMesh")
                {
                    Destroy(go);
                }
            }
        }

        bool fromAdventure = !string.IsNullOrEmpty(GM.inst.adventureToLoad) || GM.inst.state == GameState.Menu;
        fromAdventure = false;

        List<int> theme = new List<int>();

        if (fromAdventure)
        {
            //TILE DATA
            foreach (TileData t in AdventureManager.inst.currentAdventure.data.tiledata)
            {
                if (!theme.Contains(t.mID))
                {
                    theme.Add(t.mID);
                }

                if (t.mID < 3 && !theme.Contains(3))
                {
                    theme.Add(3);
                }
            }
        }

        MeshFilter m = null;

        if (ThemeManager.inst.currentTheme != null)
        {
            foreach (MeshMaterial mm in ThemeManager.inst.currentTheme.meshMaterials)
            {
                // With an empty theme list every material gets a filter. Otherwise materials whose
                // index is not listed get a null placeholder below, so list positions still equal
                // material indices.
                if (theme.Count == 0 || theme.Contains(ThemeManager.inst.currentTheme.meshMaterials.IndexOf(mm)))
                {
                    m = (MeshFilter)Instantiate(dynamicMeshPrefab, Vector3.zero, Quaternion.identity);

                    if (m != null)
                    {
                        Renderer rend = m.GetComponent<Renderer>();
                        if (rend != null)
                        {
                            rend.material = mm.material;
                            _meshFilter.Add(m);
                            m.transform.parent = transform;
                            m.name = string.Format("{0}_{1}_{2}", ThemeManager.inst.currentTheme.name, ThemeManager.inst.currentTheme.meshMaterials.IndexOf(mm), mm.name);
                        }
                    }
                }
                else
                {
                    _meshFilter.Add(null);
                }
            }
        }

        // The six fixed filters are appended after the material slots in exactly this order, which
        // the index arithmetic at the end of the method depends on.
        m = (MeshFilter)Instantiate(lavaMeshPrefab, Vector3.zero, Quaternion.identity);
        if (m != null)
        {
            _meshFilter.Add(m);
            m.transform.parent = transform;
        }

        m = (MeshFilter)Instantiate(waterMeshPrefab, Vector3.zero, Quaternion.identity);
        if (m != null)
        {
            _meshFilter.Add(m);
            m.transform.parent = transform;
        }

        m = (MeshFilter)Instantiate(grassBlendMeshPrefab, Vector3.zero, Quaternion.identity);
        if (m != null)
        {
            _meshFilter.Add(m);
            m.transform.parent = transform;
        }

        m = (MeshFilter)Instantiate(dirtBlendMeshPrefab, Vector3.zero, Quaternion.identity);
        if (m != null)
        {
            _meshFilter.Add(m);
            m.transform.parent = transform;
        }

        m = (MeshFilter)Instantiate(stoneBlendMeshPrefab, Vector3.zero, Quaternion.identity);
        if (m != null)
        {
            _meshFilter.Add(m);
            m.transform.parent = transform;
        }

        m = (MeshFilter)Instantiate(transparentMeshPrefab, Vector3.zero, Quaternion.identity);
        if (m != null)
        {
            _meshFilter.Add(m);
            m.transform.parent = transform;
        }

        // Counting back from the end: with four theme materials the list holds ten entries, so
        // lava is 4, water 5, grass blend 6, dirt blend 7, stone blend 8, and the transparent
        // filter, which has no field, is 9 (Count - 1). This holds only when all six fixed filters
        // were appended.
        lavaMeshID = _meshFilter.Count - 6;
        waterMeshID = _meshFilter.Count - 5;
        grassBlendMeshID = _meshFilter.Count - 4;
        dirtBlendMeshID = _meshFilter.Count - 3;
        stoneBlendMeshID = _meshFilter.Count - 2;

        ready = true;
    }

	/// <summary>
	/// Performs deferred rebuilds requested through rebuildNow, skipping while the game is quitting
	/// or the filter list is not ready.
	/// </summary>
	void Update()
	{
        if (GM.isQuitting)
            return;

        if (!ready)
            return;

        if (rebuildNow)
        {
            // Reset before building, so a new request raised during this rebuild is still seen on
            // the next frame.
            rebuildNow = false;
            foreach (Tile t in _tiles)
            {
                t.UpdateQuads();
            }

            BuildMesh();
        }
	}

    /// <summary>
    /// Per-mesh-index work buffers keyed by _meshFilter index, filled by BuildMeshGo and read again
    /// by calculateMeshTangents. tri lists are replaced only for indices counted in the current
    /// build.
    /// </summary>
    Dictionary<int, List<int>> tri = new Dictionary<int, List<int>>();
    Dictionary<int, Vector3[]> vertsNew = new Dictionary<int, Vector3[]>();
    Dictionary<int, Vector2[]> uvNew = new Dictionary<int, Vector2[]>();
    Dictionary<int, Vector3[]> normalsNew = new Dictionary<int, Vector3[]>();
    Dictionary<int, Color32[]> colorsNew = new Dictionary<int, Color32[]>();

    /// <summary>
    /// Mesh indices to rewrite on the next build. Duplicates are harmless because it is only
    /// queried with Contains. BuildMeshGo empties it one frame after it starts.
    /// </summary>
    public List<int> dirtyMeshes = new List<int>();

    /// <summary>
    /// Tiles on the current layer per mesh index, used to size the buffers; a tile of material 0 to
    /// 2 is also counted once under index 3 for its side faces.
    /// </summary>
    public Dictionary<int, int> tileCount = new Dictionary<int, int>();
    /// <summary>
    /// Next free vertex slot per mesh index while quads are copied; once copying ends it equals the
    /// number of vertices actually written.
    /// </summary>
    public Dictionary<int, int> vertCounter = new Dictionary<int, int>();

    /// <summary>
    /// Vertex colour for a seam strip. The nine priorities fall into three groups of three that
    /// share red, yellow or magenta, and anything else gets white. Alpha is 0 for the strip edge
    /// that fades out and 1 for the edge that stays solid.
    /// </summary>
    private Color GetColorForGrassSeam(MeshPriotiry pri, bool trans)
    {
        switch (pri)
        {
            case MeshPriotiry.First:
            case MeshPriotiry.Fourth:
            case MeshPriotiry.Seventh:
                return new Color(1,0,0,trans?0:1);
            case MeshPriotiry.Second:
            case MeshPriotiry.Fifth:
            case MeshPriotiry.Eigth:
                return new Color(1, 1, 0, trans ? 0 : 1);
            case MeshPriotiry.Third:
            case MeshPriotiry.Sixth:
            case MeshPriotiry.Ninth:
                return new Color(1, 0, 1, trans ? 0 : 1);
            default:
                return new Color(1, 1, 1, trans ? 0 : 1);

        }
    }

    private Color GetColorForGrassSeamOld(MeshPriotiry pri, bool trans)
    {
        if (pri == MeshPriotiry.Third)
        {
            return new Color(0.53f, 0.53f, 0.53f, trans?0:1);
        }else if (pri == MeshPriotiry.Second)
        {
            return new Color(0.76f, 0.76f, 0.76f, trans ? 0 : 1);
        }
        else if (pri == MeshPriotiry.First)
        {
            return new Color(0.99f, 0.99f, 0.99f, trans ? 0 : 1);
        }
        else if (pri == MeshPriotiry.Sixth)
        {
            return new Color(0.53f, 0.53f, 0.53f, trans ? 0 : 1);
        }
        else if (pri == MeshPriotiry.Fifth)
        {
            return new Color(0.76f, 0.76f, 0.76f, trans ? 0 : 1);
        }
        else if (pri == MeshPriotiry.Fourth)
        {
            return new Color(0.99f, 0.99f, 0.99f, trans ? 0 : 1);
        }
        return new Color(1, 1, 1, trans ? 0 : 1);
    }

    /// <summary>
    /// Builds the blend mesh for one material category. Each solid, seam-enabled tile of that
    /// category is compared with its four edge neighbours. Where a neighbour sits at the same top
    /// height but has a higher priority value, a copy of the neighbour's top quad is recoloured
    /// with this tile's priority colour and has one edge moved half a unit, with alpha 0 on the
    /// moved edge. Adjacent strips are then joined at corners, and all strips replace the contents
    /// of the category's blend mesh.
    /// </summary>
    public void FindSeams(MaterialCategories category)
    {
        List<Quad> quadsToAdd = new List<Quad>();
        // Groups matching tiles by priority value. The loop below walks keys from 9 down to 0, so
        // strips of the highest key are written first and keys outside 0 to 9 are never used.
        SortedDictionary<int, List<Tile>> tilesByPriority = new SortedDictionary<int, List<Tile>>();
        for (int i = 0; i < _tiles.Count;i++ )
        {
            Tile t = _tiles[i];
            if (t._Type == TileType.Solid)
            {
                if (t.showTileSeams)
                {
                    int priority = (int)ThemeManager.inst.currentTheme.meshMaterials[t._meshID].stripPriority;
                    MaterialCategories cat = ThemeManager.inst.currentTheme.meshMaterials[t._meshID].category;

                    // Tiles whose priority is None or above, or whose material belongs to another
                    // category, get no strips.
                    if (cat == category && priority < (int)MeshPriotiry.None)
                    {
                        
                        if (!tilesByPriority.ContainsKey(priority))
                        {
                            tilesByPriority.Add(priority, new List<Tile>());
                        }
                        tilesByPriority[priority].Add(t);
                    }
                }
            }
        }

        if (tilesByPriority.Count > 0)
        {
            for (int k = 9; k >= 0; k--)
            {
                if (tilesByPriority.ContainsKey(k))
                {
                    foreach (Tile t in tilesByPriority[k])
                    {
                        if (t._Type == TileType.Solid)
                        {
                            MaterialCategories cat = ThemeManager.inst.currentTheme.meshMaterials[t._meshID].category;
                            MeshPriotiry pri = ThemeManager.inst.currentTheme.meshMaterials[t._meshID].stripPriority;
                            if (pri < MeshPriotiry.None)
                            {
                                bool hasAQuadWithinSelection = false;
                                int quadCount = 0;
                                Quad[] newQuads = new Quad[4];

                                // Per-neighbour marker: this tile's own priority when the
                                // neighbour's value is the same or lower, and None when the
                                // neighbour is missing, beyond the theme's material list, or has a
                                // higher value. Only the odd entries are read, by the corner
                                // checks.
                                MeshPriotiry[] nP = new MeshPriotiry[8];
                                for (int j = 0; j < t._neighbours.Length; j++)
                                {
                                    Tile nt = t._neighbours[j];
                                    if (nt == null || nt._meshID >= ThemeManager.inst.currentTheme.meshMaterials.Count)
                                    {
                                        nP[j] = MeshPriotiry.None;
                                        continue;
                                    }
                                    MeshPriotiry nPri = ThemeManager.inst.currentTheme.meshMaterials[nt._meshID].stripPriority;
                                    MaterialCategories nCat = ThemeManager.inst.currentTheme.meshMaterials[nt._meshID].category;
                                    if (nPri <= pri)
                                    {
                                        nP[j] = pri;
                                    }
                                    else
                                    {
                                        nP[j] = MeshPriotiry.None;
                                    }

                                    // Even indices are the four neighbours that can produce
                                    // strips; each odd index is checked later as the one lying
                                    // between the even neighbours on either side of it.
                                    if (j % 2 == 0 && nt._Type == TileType.Solid)
                                    {
                                        // A strip needs an equal top height, a strictly higher
                                        // priority value on the neighbour, and a Top face as the
                                        // neighbour's first quad.
                                        if (nt._centerTop.y == t._centerTop.y)
                                        {
                                            if (nPri > pri )
                                            {
                                                if (nt._quads[0].face == TileFace.Top)
                                                {
                                                    // The strip is a new Quad filled from the
                                                    // neighbour's first quad and then adjusted for the
                                                    // side it borders.
                                                    Quad nq = new Quad(null);

                                                    nt._quads[0].QuadFrom(ref nq);

                                                    // Neighbour 0: p1 and p2 move 0.5 along -z, their v
                                                    // coordinate moves by -0.125, and those two corners
                                                    // get alpha 0. The other sides do the same on p2/p3
                                                    // along -x, p3/p4 along +z and p1/p4 along +x. Every
                                                    // 0.5 world shift is paired with a 0.125 UV shift.
                                                    if (j == 0)
                                                    {
                                                        nq.col1 = GetColorForGrassSeam(pri, true);
                                                        nq.col2 = GetColorForGrassSeam(pri, true);
                                                        nq.col3 = GetColorForGrassSeam(pri, false);
                                                        nq.col4 = GetColorForGrassSeam(pri, false);
                                                        nq.p1 -= new Vector3(0, 0, 0.5f);
                                                        nq.p2 -= new Vector3(0, 0, 0.5f);
                                                        nq.uv1.y -= 0.125f;
                                                        nq.uv2.y -= 0.125f;
                                                        newQuads[0] = nq;
                                                    }
                                                    else if (j == 2)
                                                    {
                                                        nq.col2 = GetColorForGrassSeam(pri, true);
                                                        nq.col3 = GetColorForGrassSeam(pri, true);
                                                        nq.col1 = GetColorForGrassSeam(pri, false);
                                                        nq.col4 = GetColorForGrassSeam(pri, false);
                                                        nq.p2 -= new Vector3(0.5f, 0, 0);
                                                        nq.p3 -= new Vector3(0.5f, 0, 0);
                                                        nq.uv2.x -= 0.125f;
                                                        nq.uv3.x -= 0.125f;
                                                        newQuads[1] = nq;
                                                    }
                                                    else if (j == 4)
                                                    {
                                                        nq.col1 = GetColorForGrassSeam(pri, false);
                                                        nq.col2 = GetColorForGrassSeam(pri, false);
                                                        nq.col3 = GetColorForGrassSeam(pri, true);
                                                        nq.col4 = GetColorForGrassSeam(pri, true);
                                                        nq.p3 += new Vector3(0, 0, 0.5f);
                                                        nq.p4 += new Vector3(0, 0, 0.5f);
                                                        nq.uv3.y += 0.125f;
                                                        nq.uv4.y += 0.125f;

                                                        newQuads[2] = nq;
                                                    }
                                                    else if (j == 6)
                                                    {

                                                        nq.col1 = GetColorForGrassSeam(pri, true);
                                                        nq.col2 = GetColorForGrassSeam(pri, false);
                                                        nq.col3 = GetColorForGrassSeam(pri, false);
                                                        nq.col4 = GetColorForGrassSeam(pri, true);
                                                        nq.p1 += new Vector3(0.5f, 0, 0);
                                                        nq.p4 += new Vector3(0.5f, 0, 0);
                                                        nq.uv1.x += 0.125f;
                                                        nq.uv4.x += 0.125f;
                                                        newQuads[3] = nq;
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }

                                // Corner join: when strips exist on two consecutive sides, their
                                // shared corner moves another 0.5 along each strip's other axis,
                                // unless the diagonal between them blocks it. Because nP holds
                                // either pri or None, pri < nP[k] is true only for None. Example:
                                // tile priority 1 and diagonal priority 4 give None, so the corner
                                // is joined; a diagonal of 0 gives 1, so it is not.
                                if (newQuads[0] != null && newQuads[1] != null && pri < nP[1])
                                {
                                    newQuads[0].p2 += Vector3.right * 0.5f;
                                    newQuads[1].p2 += Vector3.forward * 0.5f;
                                    newQuads[0].uv2.x += 0.125f;
                                    newQuads[1].uv2.y += 0.125f;
                                }

                                if (newQuads[1] != null && newQuads[2] != null && pri < nP[3])
                                {
                                    newQuads[2].p3 += Vector3.right * 0.5f;
                                    newQuads[1].p3 -= Vector3.forward * 0.5f;
                                    newQuads[2].uv3.x += 0.125f;
                                    newQuads[1].uv3.y -= 0.125f;
                                }

                                if (newQuads[2] != null && newQuads[3] != null && pri < nP[5])
                                {
                                    newQuads[2].p4 -= Vector3.right * 0.5f;
                                    newQuads[3].p4 -= Vector3.forward * 0.5f;
                                    newQuads[2].uv4.x -= 0.125f;
                                    newQuads[3].uv4.y -= 0.125f;

                                }

                                if (newQuads[0] != null && newQuads[3] != null && pri < nP[7])
                                {
                                    newQuads[0].p1 -= Vector3.right * 0.5f;
                                    newQuads[3].p1 += Vector3.forward * 0.5f;
                                    newQuads[0].uv1.x -= 0.125f;
                                    newQuads[3].uv1.y += 0.125f;
                                }

                                // Only sides that produced a strip are added, so each tile
                                // contributes zero to four quads.
                                for (int j = 0; j < newQuads.Length; j++)
                                {
                                    if(newQuads[j] != null)
                                    {
                                        quadsToAdd.Add(newQuads[j]);
                                        quadCount++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        Quad quad = null;

        int c = 0;
        // Four vertices and six indices per strip; with no strips the arrays are empty and the
        // blend mesh ends up empty.
        int vertexCount = quadsToAdd.Count * 4;
        Vector3[] vertices = new Vector3[vertexCount];
        Vector2[] uvs = new Vector2[vertexCount];
        Vector3[] normals = new Vector3[vertexCount];
        Color32[] colors = new Color32[vertexCount];
        List<int> triangles = new List<int>();

        // Each strip becomes triangles (p1, p2, p3) and (p3, p4, p1), and the assigned slot
        // numbers are written back into the strip's v1 to v4.
        for (int i = 0; i < quadsToAdd.Count; i++)
        {
            quad = quadsToAdd[i];
            vertices[c] = quad.p1;
            triangles.Add(c);
            int p1 = quad.v1 = c;
            uvs[c] = quad.uv1;
            normals[c] = quad.GetNormal();
            colors[c] = quad.col1;
            c++;
            vertices[c] = quad.p2;
            triangles.Add(c);
            int p2 = quad.v2 = c;
            uvs[c] = quad.uv2;
            normals[c] = quad.GetNormal();
            colors[c] = quad.col2;
            c++;
            vertices[c] = quad.p3;
            triangles.Add(c);
            int p3 = quad.v3 = c;
            uvs[c] = quad.uv3;
            normals[c] = quad.GetNormal();
            colors[c] = quad.col3;
            c++;
            triangles.Add(p3);
            vertices[c] = quad.p4;
            triangles.Add(c);
            int p4 = quad.v4 = c;
            uvs[c] = quad.uv4;
            normals[c] = quad.GetNormal();
            colors[c] = quad.col4;
            c++;
            triangles.Add(p1);

        }

        int meshID = -1;

        // Grass, Dirt and Stone each have their own blend filter; any other category leaves meshID
        // at -1 and only logs an error.
        if (category == MaterialCategories.Grass)
        {
            meshID = grassBlendMeshID;

        }
        else if (category == MaterialCategories.Dirt)
        {
            meshID = dirtBlendMeshID;
        }
        else if (category == MaterialCategories.Stone)
        {
            meshID = stoneBlendMeshID;
        }

        if (meshID > -1)
        {
            // Clear comes first, so the new vertex array is never checked against triangles left
            // from the previous contents.
            _meshFilter[meshID].mesh.Clear();
            _meshFilter[meshID].mesh.vertices = vertices;
            _meshFilter[meshID].mesh.triangles = triangles.ToArray();
            _meshFilter[meshID].mesh.uv = uvs;
            _meshFilter[meshID].mesh.normals = normals;
            _meshFilter[meshID].mesh.colors32 = colors;
        }
        else
        {
            Debug.LogError("*** Blend Error");
        }
      
    }

    /// <summary>
    /// Combines the bounds of every filter that has a mesh, seeding from the first such filter so
    /// an empty default Bounds does not pull the result toward the origin. Mesh.bounds is in each
    /// mesh's local space. Returns false with an empty Bounds when the filter list is empty.
    /// </summary>
    public bool GetWorldBounds(out Bounds bnds)
    {

        if (_meshFilter.Count > 0)
        {
            int firstValidMesh = -1;
            for (int i = 0; i < _meshFilter.Count; i++)
            {
                if (_meshFilter[i] != null && _meshFilter[i].mesh != null)
                {
                    firstValidMesh = i;
                    break;
                }
            }

            bnds = _meshFilter[firstValidMesh].mesh.bounds;

            for (int i = 0; i < _meshFilter.Count; i++)
            {
                if (firstValidMesh != i && _meshFilter[i] != null && _meshFilter[i].mesh != null)
                {
                    bnds.Encapsulate(_meshFilter[i].mesh.bounds);
                }
            }

            return true;
        }
        else
        {
            bnds = new Bounds();
            return false;
        }
    }

    /// <summary>
    /// Switches the visible layer. When the value changes, the tile selection is cleared, every
    /// mesh index is marked dirty so all meshes are rebuilt from the new layer's tiles, and each
    /// tile then updates its own visibility. Passing the current layer does nothing.
    /// </summary>
    public void SetCurrentLayer(int layer)
    {
        if (currentMeshLayer != layer)
        {
            if (LevelManager.inst != null)
                LevelManager.inst._selectedtiles.Clear();
            currentMeshLayer = layer;
            for (int i = 0; i < _meshFilter.Count; i++) dirtyMeshes.Add(i);
    		BuildMesh();

            foreach (Tile t in _tiles)
            {
                t.SetVisibilityByLayer();
            }
        }
    }
    /// <summary>
    /// Tears down the level. All meshes are detached. If any tiles exist, their objects are
    /// destroyed together with markers, props, enemies and NPCs, the active gate list is reset, the
    /// tile and dirty lists are emptied and, unless rebuild is false, BuildMesh runs over the now
    /// empty tile list. The water list is emptied in every case.
    /// </summary>
    public void ClearLevelData(bool rebuild = true)
    {
        // Runs even when there are no tiles, so the filters are left without meshes either way.
        ClearMeshes();

        

        if (_tiles.Count > 0)
        {
            Debug.Log("清楚本关 ");
            foreach (Tile t in _tiles)
            {
                if (t != null)
                    Destroy(t.gameObject);
            }

            if (MarkerManager.inst != null)
                MarkerManager.inst.DestroyAllMarkers();

            if (PropManager.inst != null)
                PropManager.inst.DestroyAllProps();

            if (EnemyManager.inst != null)
                EnemyManager.inst.DestroyAllMarkers();

            if (NPCManager.inst != null)
                NPCManager.inst.DestroyAllMarkers();

            LogicGate.activeGates = new List<LogicGate>();
            _tiles.Clear();
            dirtyMeshes.Clear();
            // With _tiles empty, BuildMeshGo takes its branch that clears every filter.
            if (rebuild)
                BuildMesh();
        }

        _waterTiles.Clear();
    }

    /// <summary>
    /// Registers a tile, ignoring duplicates, and adds it to the water list when its type is Water.
    /// Nothing here marks a mesh dirty, so the tile reaches a mesh only through its own _isDirty
    /// flag or an index already in dirtyMeshes.
    /// </summary>
    public void AddTile(Tile item, bool rebuild = true)
    {
        if (!_tiles.Contains(item))
            _tiles.Add(item);

        if (item._Type == TileType.Water)
        {
            if(!_waterTiles.Contains(item))
                _waterTiles.Add(item);
        }

        if (rebuild)
        {
            
            BuildMesh();
        }
    }

    /// <summary>
    /// Unregisters and destroys a tile. Its marker is removed through the manager matching its type
    /// (other marker types are left alone), any attached prop is removed, and the tile leaves the
    /// tile, water and, optionally, selection lists. The affected meshes are then marked dirty and
    /// LevelManager is told to rescan paths.
    /// </summary>
    public void RemoveTile(Tile item, bool rebuild = true, bool removeFromSelection = true)
    {
        if (item._marker != null)
        {
            if (item._marker.markerType == MarkerType.Exit)
            {
                MarkerManager.inst.DestroyMarker(item._marker);
            }
            else if (item._marker.markerType == MarkerType.NPC)
            {
                NPCManager.inst.RemoveNPC((NPCMarker)item._marker);
            }
            else if (item._marker.markerType == MarkerType.Enemy)
            {
                EnemyManager.inst.RemoveEnemyMarker((EnemyMarker)item._marker);
            }
        }

        if (item.AttachedProp != null)
        {
            PropManager.inst.RemovePropIgnorePropArray(item.AttachedProp);
        }
        
        _tiles.Remove(item);
       
        if (item._Type == TileType.Water)
        {
            if (_waterTiles.Contains(item))
                _waterTiles.Remove(item);
        }

        if (removeFromSelection)
            LevelManager.inst._selectedtiles.Remove(item);
        // Meshes 0 to 2 share side faces in mesh 3, so removing a tile of any of meshes 0 to 3
        // dirties all four.
        dirtyMeshes.Add(item._meshID);
        if (item._meshID < 3)
        {
            dirtyMeshes.Add(3);
        }
        if (item._meshID <= 3)
        {
            dirtyMeshes.Add(0);
            dirtyMeshes.Add(1);
            dirtyMeshes.Add(2);
        }


        // The meshes keep showing this tile's quads until a later BuildMesh, which with rebuild
        // false is up to the caller.
        Destroy(item.gameObject);
        if (rebuild)
            BuildMesh();
        LevelManager.inst.dirtyPathScan = true;
	}

    /// <summary>
    /// Starts a rebuild of the dirty meshes. StartCoroutine runs BuildMeshGo up to its yield before
    /// returning, so the meshes are already rewritten when this call ends; only clearing
    /// dirtyMeshes and isBuilding waits a frame.
    /// </summary>
    public void BuildMesh()
    {
        isBuilding = true;
        startTime = Time.time;
        StartCoroutine(BuildMeshGo());
    }

	/// <summary>
	/// Rebuilds dirty meshes in four passes. It counts tiles per mesh on the current layer and
	/// gathers dirty flags, allocates buffers for meshes that are both counted and dirty, copies
	/// each fully visible quad into its mesh's buffers, and then pushes the buffers into the Mesh
	/// objects. With no tiles at all it clears every filter instead.
	/// </summary>
	IEnumerator BuildMeshGo()
    {
        if (_tiles.Count > 0)
        {
            // Counts restart each build. Stale tri lists of indices not seen here are never read,
            // because those indices get no buffers.
            tileCount.Clear();
            vertCounter.Clear();

            for (int t = 0; t < _tiles.Count; t++)
            {
                Tile tile = _tiles[t];
                if (tile != null)
                {
                    if (tile._layer == currentMeshLayer)
                    {
                        // Obscured tiles are counted under the transparent mesh they are written to.
                        int mid = tile._obscure ? _meshFilter.Count - 1 : tile._meshID;

                        if (tileCount.ContainsKey(mid))
                        {
                            tileCount[mid]++;
                        }
                        else
                        {
                            tileCount.Add(mid, 1);
                            tri[mid] = new List<int>();
                            vertCounter.Add(mid, 0);
                        }

                        // Materials 0 to 2 put their side faces into mesh 3, so they reserve space
                        // there too. Example: 10 tiles of material 0 and 5 of material 3 give a
                        // tileCount of 10 for index 0 and 15 for index 3.
                        if (mid < 3)
                        {
                            if (tileCount.ContainsKey(3))
                            {
                                tileCount[3]++;
                            }
                            else
                            {
                                tileCount.Add(3, 1);
                                tri[3] = new List<int>();
                                vertCounter.Add(3, 0);
                            }
                        }

                        // Quads are copied only from tiles whose own mesh is dirty, so a dirty
                        // index below 4 marks all of 0 to 3. Otherwise mesh 3 would lose the side
                        // faces of materials 0 to 2, or those materials would lose theirs.
                        if (tile._isDirty)
                        {
                            if (!dirtyMeshes.Contains(mid))
                                dirtyMeshes.Add(mid);

                            if (mid < 4)
                            {
                                if (!dirtyMeshes.Contains(3))
                                    dirtyMeshes.Add(3);
                                if (!dirtyMeshes.Contains(0))
                                    dirtyMeshes.Add(0);
                                if (!dirtyMeshes.Contains(1))
                                    dirtyMeshes.Add(1);
                                if (!dirtyMeshes.Contains(2))
                                    dirtyMeshes.Add(2);
                            }

                            // The flag is consumed here, so a tile marks its meshes dirty once per
                            // change.
                            tile._isDirty = false;
                        }
                    }
                }
            }

            vertsNew.Clear();
            uvNew.Clear();
            normalsNew.Clear();
            colorsNew.Clear();

            // Buffers are allocated only for indices both counted and dirty, sized as an upper
            // bound: one quad per lava or water tile and up to five per other tile, at four
            // vertices each. Example: index 3 with tileCount 15 gets 15 × 5 × 4 = 300 slots.
            // Unfilled slots stay zero, and no triangle refers to them. A tile may supply no more
            // full quads than that.
            for (int i = 0; i < inst._meshFilter.Count; i++)
            {
                if (tileCount.ContainsKey(i) && dirtyMeshes.Contains(i))
                {
                    if (i == lavaMeshID || i == waterMeshID)
                    {
                        vertsNew.Add(i, new Vector3[tileCount[i] * 4]);
                        uvNew.Add(i, new Vector2[tileCount[i] * 4]);
                        normalsNew.Add(i, new Vector3[tileCount[i] * 4]);
                        colorsNew.Add(i, new Color32[tileCount[i] * 4]);
                    }
                    else
                    {
                        vertsNew.Add(i, new Vector3[tileCount[i] * 5 * 4]);
                        uvNew.Add(i, new Vector2[tileCount[i] * 5 * 4]);
                        normalsNew.Add(i, new Vector3[tileCount[i] * 5 * 4]);
                        colorsNew.Add(i, new Color32[tileCount[i] * 5 * 4]);
                    }
                }
            }

            Quad q = null;
            for (int h = 0; h < _tiles.Count; h++)
            {
                Tile tile = _tiles[h];

                // A tile is written only when visible, on the current layer, and when its target
                // mesh (transparent if obscured) is dirty. Invisible tiles still counted in the
                // first pass leave their reserved slots empty.
                if (tile._visible && tile._layer == currentMeshLayer && dirtyMeshes.Contains(tile._obscure ? _meshFilter.Count - 1 : tile._meshID))
                {
                    for (int v = 0; v < tile._quads.Count; v++)
                    {
                        q = tile._quads[v];

                        // Only quads with Full visibility are emitted; null and partly visible
                        // quads are skipped.
                        if (q != null&& q._visible == Visibility.Full)
                        {
                            int id = 0;

                            // Obscured tiles go wholly into the transparent filter; otherwise
                            // non-top faces of materials 0 to 2 are redirected to mesh 3.
                            if (tile._obscure)
                                id = _meshFilter.Count - 1;
                            else
                            {
                                id = tile._meshID;
                                if (id < 3)
                                {
                                    if (q.face != TileFace.Top)
                                    {
                                        id = 3;
                                    }
                                }
                            }

                            // Default order emits triangles (p1, p2, p3) and (p3, p4, p1). The
                            // reverseWind branch starts at p2 and emits (p2, p3, p4) and (p4, p1,
                            // p2). Both keep the same p1-p2-p3-p4 rotation, so the facing is
                            // unchanged and only the diagonal splitting the quad moves from p1-p3
                            // to p2-p4.
                            if (!q.reverseWind)
                            {
                                vertsNew[id][vertCounter[id]] = q.p1;
                                tri[id].Add(vertCounter[id]);
                                // q.v1 to q.v4 record where each corner landed in this mesh's
                                // vertex array.
                                int p1 = q.v1 = vertCounter[id];
                                uvNew[id][vertCounter[id]] = q.uv1;
                                normalsNew[id][vertCounter[id]] = q.GetNormal();
                                colorsNew[id][vertCounter[id]] = q.col1;
                                vertCounter[id]++;

                                vertsNew[id][vertCounter[id]] = q.p2;
                                tri[id].Add(vertCounter[id]);
                                int p2 = q.v2 = vertCounter[id];
                                uvNew[id][vertCounter[id]] = q.uv2;
                                normalsNew[id][vertCounter[id]] = q.GetNormal();
                                colorsNew[id][vertCounter[id]] = q.col2;
                                vertCounter[id]++;

                                vertsNew[id][vertCounter[id]] = q.p3;
                                tri[id].Add(vertCounter[id]);
                                int p3 = q.v3 = vertCounter[id];
                                uvNew[id][vertCounter[id]] = q.uv3;
                                normalsNew[id][vertCounter[id]] = q.GetNormal();
                                colorsNew[id][vertCounter[id]] = q.col3;
                                vertCounter[id]++;

                                tri[id].Add(p3);
                                vertsNew[id][vertCounter[id]] = q.p4;
                                tri[id].Add(vertCounter[id]);

                                int p4 = q.v4 = vertCounter[id];
                                uvNew[id][vertCounter[id]] = q.uv4;
                                normalsNew[id][vertCounter[id]] = q.GetNormal();
                                colorsNew[id][vertCounter[id]] = q.col4;
                                vertCounter[id]++;

                                tri[id].Add(p1);
                            }
                            else
                            {
                                vertsNew[id][vertCounter[id]] = q.p2;
                                tri[id].Add(vertCounter[id]);
                                int p2 = q.v2 = vertCounter[id];
                                uvNew[id][vertCounter[id]] = q.uv2;
                                normalsNew[id][vertCounter[id]] = q.GetNormal();
                                colorsNew[id][vertCounter[id]] = q.col2;
                                vertCounter[id]++;

                                vertsNew[id][vertCounter[id]] = q.p3;
                                tri[id].Add(vertCounter[id]);
                                int p3 = q.v3 = vertCounter[id];
                                uvNew[id][vertCounter[id]] = q.uv3;
                                normalsNew[id][vertCounter[id]] = q.GetNormal();
                                colorsNew[id][vertCounter[id]] = q.col3;
                                vertCounter[id]++;

                                vertsNew[id][vertCounter[id]] = q.p4;
                                tri[id].Add(vertCounter[id]);
                                int p4 = q.v4 = vertCounter[id];
                                uvNew[id][vertCounter[id]] = q.uv4;
                                normalsNew[id][vertCounter[id]] = q.GetNormal();
                                colorsNew[id][vertCounter[id]] = q.col4;
                                vertCounter[id]++;

                                tri[id].Add(p4);

                                vertsNew[id][vertCounter[id]] = q.p1;
                                tri[id].Add(vertCounter[id]);
                                int p1 = q.v1 = vertCounter[id];
                                uvNew[id][vertCounter[id]] = q.uv1;
                                normalsNew[id][vertCounter[id]] = q.GetNormal();
                                colorsNew[id][vertCounter[id]] = q.col1;
                                vertCounter[id]++;

                                tri[id].Add(p2);
                            }
                        }
                    }
                }
            }

            // The final pass writes back only dirty meshes; a dirty index with no buffers had no
            // tiles on this layer and is emptied.
            Mesh cMesh = null;
            for (int x = 0; x < inst._meshFilter.Count; x++)
            {
                if (dirtyMeshes.Contains(x))
                {
                    if (vertsNew.ContainsKey(x))
                    {

                        // An existing Mesh is cleared and refilled in place, so anything holding
                        // the same Mesh object, such as waterDirtLayer's sharedMesh, sees the new
                        // data.
                        cMesh = _meshFilter[x].mesh;

                        if (cMesh == null)
                        {
                            // MarkDynamic hints to Unity that this mesh's data will be replaced
                            // often.
                            cMesh = new Mesh();              
                            cMesh.MarkDynamic();
                            _meshFilter[x].mesh = cMesh;
                        }
                        else
                        {

                            cMesh.Clear();
                        }

                        // Vertices go in before triangles, so every triangle index is checked
                        // against the new vertex array.
                        cMesh.vertices = vertsNew[x];
                        cMesh.triangles = tri[x].ToArray();
                        cMesh.uv = uvNew[x];
                        cMesh.normals = normalsNew[x];
                        cMesh.colors32 = colorsNew[x];

                        // Tangents are computed from the same buffers just assigned, so this has
                        // to run after the copy pass of the same build.
                        calculateMeshTangents(cMesh, x);
                    }
                    else
                    {
                        if (_meshFilter[x].mesh != null)
                            _meshFilter[x].mesh.Clear();
                    }
                }
            }
        }
        else
        {
            // Empty level: every filter's mesh is cleared, or created when missing and still keyed
            // in vertsNew from an earlier build, and then marked dynamic.
            Debug.LogWarning(" Mesh Clear...");
            for (int x = 0; x < inst._meshFilter.Count; x++)
            {
                if (_meshFilter[x] != null)
                {
                    if (vertsNew.ContainsKey(x))
                    {
                        if (_meshFilter[x].mesh == null)
                        {
                            _meshFilter[x].mesh = new Mesh();
                        }
                        else
                        {
                            _meshFilter[x].mesh.Clear();
                        }
                    }
                    else
                    {
                        _meshFilter[x].mesh.Clear();
                    }

                    _meshFilter[x].mesh.MarkDynamic();
                }
            }
        }

        // Waits one frame before clearing dirtyMeshes and isBuilding; any index added to
        // dirtyMeshes during that frame is dropped with the rest.
        yield return null;
        dirtyMeshes.Clear();
        isBuilding = false;
	}

	/// <summary>
	/// Calls Mesh.Optimize on each filter's mesh, which reorders its data for rendering without
	/// changing what is drawn.
	/// </summary>
	public void OptimiseMeshes()
	{
		for (int i = 0; i < _meshFilter.Count;i++)
		{
			if(_meshFilter[i].mesh != null)
			{
				_meshFilter[i].mesh.Optimize();
			}
		}
	}

	/// <summary>
	/// Empties and then detaches each filter's mesh; ClearLevelData calls this before destroying
	/// tiles.
	/// </summary>
	public void ClearMeshes()
	{
		for (int i = 0; i < _meshFilter.Count;i++)
		{
			if(_meshFilter[i].mesh != null)
			{
				_meshFilter[i].mesh.Clear();
			}
			_meshFilter[i].mesh = null;
		}
	}

    /// <summary>
    /// Computes per-vertex tangents for mesh meshid from its tri, vertsNew, uvNew and normalsNew
    /// buffers. For each triangle, the edge vectors and UV deltas are solved for the directions in
    /// which u and v grow. These are summed into every vertex the triangle uses and then made
    /// perpendicular to the vertex normal, with w holding the handedness sign.
    /// </summary>
    void calculateMeshTangents(Mesh mesh, int meshid)
    {
        int[] triangles = tri[meshid].ToArray();
        Vector3[] vertices = vertsNew[meshid];
        Vector2[] uv = uvNew[meshid];
        Vector3[] normals = normalsNew[meshid];

        //variable definitions
        int triangleCount = triangles.Length;
        int vertexCount = vertices.Length;

        Vector3[] tan1 = new Vector3[vertexCount];
        Vector3[] tan2 = new Vector3[vertexCount];

        Vector4[] tangents = new Vector4[vertexCount];

        for (long a = 0; a < triangleCount; a += 3)
        {
            long i1 = triangles[a + 0];
            long i2 = triangles[a + 1];
            long i3 = triangles[a + 2];

            Vector3 v1 = vertices[i1];
            Vector3 v2 = vertices[i2];
            Vector3 v3 = vertices[i3];

            Vector2 w1 = uv[i1];
            Vector2 w2 = uv[i2];
            Vector2 w3 = uv[i3];

            float x1 = v2.x - v1.x;
            float x2 = v3.x - v1.x;
            float y1 = v2.y - v1.y;
            float y2 = v3.y - v1.y;
            float z1 = v2.z - v1.z;
            float z2 = v3.z - v1.z;

            float s1 = w2.x - w1.x;
            float s2 = w3.x - w1.x;
            float t1 = w2.y - w1.y;
            float t2 = w3.y - w1.y;

            // Worked example: corners (0,0,0), (1,0,0), (0,0,1) with UVs (0,0), (0.25,0), (0,0.25)
            // give div 0.0625 and r 16, so sdir is (4,0,0) and tdir is (0,0,4). That means u grows
            // along +x and v grows along +z.
            float div = s1 * t2 - s2 * t1;
            float r = 1.0f / div;

            Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
            Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

            // Contributions accumulate, so a vertex shared by several triangles gets their
            // combined direction; here each quad's two triangles share two of its four vertices.
            tan1[i1] += sdir;
            tan1[i2] += sdir;
            tan1[i3] += sdir;

            tan2[i1] += tdir;
            tan2[i2] += tdir;
            tan2[i3] += tdir;
        }

        for (long a = 0; a < vertexCount; ++a)
        {
            Vector3 n = normals[a];
            Vector3 t = tan1[a];

            // OrthoNormalize normalises n and makes t a unit vector perpendicular to it, removing
            // the part of the summed tangent that lies along the normal.
            Vector3.OrthoNormalize(ref n, ref t);
            tangents[a].x = t.x;
            tangents[a].y = t.y;
            tangents[a].z = t.z;

            // w is -1 when cross(n, t) points away from the summed v direction, and 1 otherwise.
            // With normal (0,1,0) and the example above, the cross product is (0,0,-1), its dot
            // with (0,0,4) is -4, so w is -1.
            tangents[a].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0f) ? -1.0f : 1.0f;

        }

        mesh.tangents = tangents;
    }

    /// <summary>
    /// Returns the bottom-centre positions of tiles whose layer is not switched off. Each position
    /// is flattened to y = 0 before the containment test, so the bounds must span y = 0 to match
    /// anything, and the returned points keep y = 0.
    /// </summary>
    public List<Vector3> GetTilePositionsWithinBounds(Bounds b)
    {
        List<Vector3> pos = new List<Vector3>();

        for (int i = 0; i < _tiles.Count;i++)
        {
             if (!_tiles[i]._layerOff)
             {
                 Vector3 p = _tiles[i]._centerBottom;
                 p.y = 0;
                 if (b.Contains(p))
                 {
                     pos.Add(p);
                 }
            }
            
        }

        return pos;
    }

    /// <summary>
    /// Unlike GetTilePositionsWithinBounds, this tests the unflattened bottom-centre and includes
    /// tiles whose layer is off.
    /// </summary>
    public List<Tile> GetTilesWithinBounds(Bounds b)
    {
        List<Tile> tiles = new List<Tile>();

        for (int i = 0; i < _tiles.Count; i++)
        {
            if (b.Contains(_tiles[i]._centerBottom))
            {
                tiles.Add(_tiles[i]);
            }
        }

        return tiles;
    }

    /// <summary>
    /// Encapsulates each non-null filter's renderer bounds, which are in world space. Because it
    /// starts from a default Bounds, the result always contains the origin.
    /// </summary>
    public Bounds GetLevelSize()
    {
        Bounds b = new Bounds();

        foreach (MeshFilter mf in _meshFilter)
        {
            if (mf != null)
            {
                b.Encapsulate(mf.renderer.bounds);
            }
        }

        return b;
    }

    /// <summary>
    /// enable the water dirt mesh layer
    /// </summary>
    /// <param name="state"></param>
    public void SetWaterDirtLayer(bool state)
    {
        // Enabling needs at least one water tile. Marking the first one dirty makes BuildMeshGo
        // mark that tile's mesh dirty and rebuild it, and BuildMesh writes meshes before
        // returning, so the water filter's Mesh is current when it is shared below. Disabling, or
        // enabling with no water tiles, detaches the mesh.
        if (state && _waterTiles.Count > 0)
        {
            _waterTiles[0]._isDirty = true;
            BuildMesh();
            // The layer shares the water filter's Mesh object rather than a copy, so later
            // in-place rebuilds of the water mesh appear in it too.
            waterDirtLayer.sharedMesh = _meshFilter[waterMeshID].sharedMesh;
        }
        else
        {
            waterDirtLayer.sharedMesh = null;
        }
        
    }
}
