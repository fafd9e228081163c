/*
 * Builds a procedural mountain valley around the current track. A grid of heights is laid along
 * GUISettingss.currentTrackPoints and shaped with random and fractal noise. It is then turned into
 * a rendered terrain mesh, a three-column track strip on the child "Collider", a chain of tilted
 * boxes along one track edge, a low edge strip and a track mask texture. ActivateTerrain runs
 * these stages in a fixed order because each reads what the previous one wrote: mountainData feeds
 * GenerateMesh, whose myMeshVertices feeds GenerateTrack, GenerateCollider and GenerateCollider2.
 * Init must run first to add the MeshFilter components, and DeactivateTerrain calls it whenever
 * nothing is active.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MountainPath : MonoBehaviour
{
    /// <summary>
    /// Prefab instantiated once per track segment in GenerateCollider; its BoxCollider, if it has
    /// one, gets physMaterial.
    /// </summary>
    public GameObject cubeCol;
    /// <summary>
    /// Grid columns on each side of the three track columns, so arrayWidth is 2 * baseSideOffset +
    /// 3.
    /// </summary>
    public int baseSideOffset;
    /// <summary>
    /// Extra grid rows before the first and after the last track point; Init derives sideDownOffset
    /// (minus 10) and myColliderOffset (minus 20) from it, so later changes do not reach those two
    /// until Init runs again.
    /// </summary>
    public int sideOffset;
    /// <summary>
    /// Random jitter range, scaled by 100 on heights, 50 on end-row x positions and 80 on z
    /// positions.
    /// </summary>
    public float noiseAmplitude;
    /// <summary>
    /// Added to the height the high side reaches at its outer column in AddNoise.
    /// </summary>
    public float height;
    /// <summary>
    /// With GUISettingss.maxLineHeight, sets the depth -(maxLineHeight + downHeight) that the low
    /// side and the end ramps fall toward.
    /// </summary>
    public float downHeight;

    public Material MeshMaterial;
    public PhysicMaterial physMaterial;
    /// <summary>
    /// Fractal noise settings used by ActivateTerrain; scale also spaces the sample coordinates per
    /// grid cell.
    /// </summary>
    public float lacunarity = 6.18f;
    public float h = 0.69f;
    public float octaves = 8.379f;
    public float offset = 0.75f;
    public float scale = 0.09f;
    private GameObject collider2;
    private GameObject intCubeCol;
    /// <summary>
    /// One entry per grid row (arrayLength), each an array of arrayWidth + 3 boxed floats that are
    /// read back through parseFloat(ToString()).
    /// </summary>
    private UnityScript.Lang.Array mountainData;
    /// <summary>
    /// Set by ActivateTerrain and cleared by DeactivateTerrain, which only tears down when it is
    /// set.
    /// </summary>
    private bool isActive = false;
    private int arrayLength;
    private int arrayWidth;
    /// <summary>
    /// First row of the noised middle band; this many rows at each end become falloff ramps.
    /// </summary>
    private int sideDownOffset;
    private Perlin perlin;
    private FractalNoise fractal;
    private GameObject myTrackObj;
    private Transform myColliderObj;
    /// <summary>
    /// Rows trimmed from each end for the track strip and the box chain.
    /// </summary>
    private int myColliderOffset;
    /// <summary>
    /// Full terrain vertex grid, indexed column * arrayLength + row; GenerateTrack,
    /// GenerateCollider and GenerateCollider2 copy positions from it.
    /// </summary>
    private Vector3[] myMeshVertices;
    private Texture2D blendTexture;
    private Texture2D trackTexture;
    private bool isLoaded;

    public virtual void Init()
    {
        {
            // Adds a MeshFilter to the existing child named Collider, which GenerateTrack fills
            // later; if that child is absent, Find returns null and .gameObject throws.
            myTrackObj = gameObject.transform.Find("Collider").gameObject;
            myTrackObj.AddComponent(typeof(MeshFilter));
        }
        gameObject.AddComponent(typeof(MeshFilter));
        gameObject.AddComponent("MeshRenderer");
        // Example: sideOffset 30 gives sideDownOffset 20 and myColliderOffset 10.
        sideDownOffset = sideOffset - 10;
        myColliderOffset = sideOffset - 20;
    }

    public virtual void ActivateTerrain()
    {
        // Releases textures left from an earlier activation before new ones are made.
        if (blendTexture)
            DestroyImmediate(blendTexture);
        if (trackTexture)
            DestroyImmediate(trackTexture);
        // AddNoise samples the fractal at coordinates shifted by Time.time, so the high side
        // changes between activations.
        perlin = new Perlin();
        fractal = new FractalNoise(h, lacunarity, octaves, perlin);
        isActive = true;
        // The order is required: each stage reads fields written by the one before it.
        Create2DArray();
        AddNoise();
        GenerateMesh();
        GenerateTrack();
        GenerateCollider();
        CreateTrackmap();
    }

    public virtual void DeactivateTerrain()
    {
        // When nothing is active, which includes the very first call, it runs Init instead, so
        // callers deactivate once before the first activation.
        if (isActive)
        {
            isActive = false;
            {
                // Clears the geometry but keeps the MeshFilters so the next activation can refill
                // them.
                var reference = GetComponent(typeof(MeshFilter)) as MeshFilter;
                if (null != reference) reference.mesh.Clear();
            }
            {
                var reference = myTrackObj.GetComponent(typeof(MeshFilter)) as MeshFilter;
                if (null != reference) reference.mesh.Clear();
            }
            DestroyImmediate(blendTexture);
            DestroyImmediate(trackTexture);
            // Removes the box chain from GenerateCollider and the strip object from
            // GenerateCollider2, including that strip's mesh.
            DestroyImmediate(myColliderObj.gameObject);
            DestroyImmediate(((collider2.GetComponent(typeof(MeshFilter))) as MeshFilter).sharedMesh);
            DestroyImmediate(collider2);
        }
        else
            Init();
    }

    public virtual void Create2DArray()
    {
        UnityScript.Lang.Array grid = new UnityScript.Lang.Array();
        // Example: 100 track points and sideOffset 30 give 160 rows; baseSideOffset 5 gives
        // arrayWidth 13, and each row holds 16 entries.
        arrayLength = GUISettingss.currentTrackPoints.Length + sideOffset * 2;
        arrayWidth = baseSideOffset * 2 + 3;
        // These reads need at least five track points.
        float newStepHeight = GUISettingss.currentTrackPoints[1].y - GUISettingss.currentTrackPoints[0].y;
        float newLastStepHeight = GUISettingss.currentTrackPoints[GUISettingss.currentTrackPoints.Length - 4].y - GUISettingss.currentTrackPoints[GUISettingss.currentTrackPoints.Length - 5].y;
        for (int x = 0; x < arrayLength; x++)
        {
            grid[x] = new UnityScript.Lang.Array();
            for (int y = 0; y < arrayWidth + 2 + 1; y++)
            {
                ((grid[x]) as UnityScript.Lang.Array)[y] = 0f;
                // Lead-in rows take the first point's height across the whole row and lead-out
                // rows take the last point's; in between, only columns baseSideOffset to
                // baseSideOffset + 2 carry the track height and the rest start at zero.
                if (x < sideOffset)
                    ((grid[x]) as UnityScript.Lang.Array)[y] = GUISettingss.currentTrackPoints[0].y;
                else
                    if (x >= arrayLength - sideOffset)
                        ((grid[x]) as UnityScript.Lang.Array)[y] = GUISettingss.currentTrackPoints[GUISettingss.currentTrackPoints.Length - 1].y;
                    else
                        if ((y == baseSideOffset) || (y == baseSideOffset + 1) || (y == baseSideOffset + 2))
                            if (x >= sideOffset)
                                ((grid[x]) as UnityScript.Lang.Array)[y] = GUISettingss.currentTrackPoints[x - sideOffset].y;
            }
        }
        mountainData = grid;
    }

    public virtual void AddNoise()
    {
        float backHeight = 0f;
        float backCurve = 0f;
        float leftTreshold = (arrayWidth - 7) * 0.5f;
        float curveHeight = 2.5f;
        float transP = -curveHeight / (leftTreshold * leftTreshold);
        float transF = 0f;
        // Shapes the middle rows: columns below baseSideOffset become the low side, columns above
        // baseSideOffset + 2 become the high side, and the three track columns keep their height.
        for (int i = sideDownOffset; i < (arrayLength - sideDownOffset); i++)
        {
            for (int y = 0; y < arrayWidth; y++)
                if (y < baseSideOffset)
                {
                    // Linear ramp from -(maxLineHeight + downHeight) at column 0 toward the track
                    // height; e.g. track 10, maxLineHeight 50, downHeight 20 and baseSideOffset 5
                    // give backCurve 16, so column 0 sits at -70 and column 4 at -6, plus noise.
                    backHeight = UnityBuiltins.parseFloat((((mountainData[i]) as UnityScript.Lang.Array)[baseSideOffset]).ToString()) + GUISettingss.maxLineHeight + downHeight;
                    backCurve = backHeight / (baseSideOffset);
                    ((mountainData[i]) as UnityScript.Lang.Array)[y] = (-GUISettingss.maxLineHeight - downHeight + backCurve * y + UnityEngine.Random.Range(-noiseAmplitude, noiseAmplitude) * 100);
                }
                else
                    if (y > baseSideOffset + 2)
                    {
                        // The high side rises linearly from the track height at column
                        // baseSideOffset + 2 to maxLineHeight + height + 100 * fractal at column
                        // arrayWidth - 1; the fractal is sampled separately for each cell.
                        backHeight = GUISettingss.maxLineHeight + height - UnityBuiltins.parseFloat((((mountainData[i]) as UnityScript.Lang.Array)[baseSideOffset]).ToString()) + 100 * fractal.HybridMultifractal(i * scale + Time.time, y * scale + Time.time, offset);
                        backCurve = backHeight / baseSideOffset;
                        ((mountainData[i]) as UnityScript.Lang.Array)[y] = (UnityBuiltins.parseFloat((((mountainData[i]) as UnityScript.Lang.Array)[baseSideOffset]).ToString()) + backCurve * (y - baseSideOffset - 2) + UnityEngine.Random.Range(-noiseAmplitude, noiseAmplitude) * 100);
                    }
            backHeight = UnityBuiltins.parseFloat((((mountainData[i]) as UnityScript.Lang.Array)[arrayWidth - 1]).ToString()) + GUISettingss.maxLineHeight + downHeight;
            backCurve = backHeight / (baseSideOffset - 4);
            // Columns arrayWidth to arrayWidth + 2 copy the outermost high-side value with fresh
            // noise, forming a flat rim.
            for (int y = arrayWidth; y < (arrayWidth + 2 + 1); y++)
                ((mountainData[i]) as UnityScript.Lang.Array)[y] = (UnityBuiltins.parseFloat((((mountainData[i]) as UnityScript.Lang.Array)[arrayWidth - 1]).ToString()) + UnityEngine.Random.Range(-noiseAmplitude, noiseAmplitude) * 100);
        }
        // The end ramps run after the middle band because they read its finished rows; each
        // lead-in row follows a parabola from the value at row sideDownOffset down to
        // -(maxLineHeight + downHeight) at row 0.
        for (int y = 0; y < (arrayWidth + 2 + 1); y++)
        {
            for (int i = 0; i < sideDownOffset; i++)
            {
                // Example: reference 10, maxLineHeight + downHeight 70 and sideDownOffset 20 give
                // backCurve -0.2, so row 10 sits at 10 - 20 = -10 and row 0 sits at -70.
                backHeight = UnityBuiltins.parseFloat((((mountainData[sideDownOffset]) as UnityScript.Lang.Array)[y]).ToString()) + GUISettingss.maxLineHeight + downHeight;
                backCurve = -backHeight / Mathf.Pow(sideDownOffset, 2f);
                ((mountainData[i]) as UnityScript.Lang.Array)[y] = (UnityBuiltins.parseFloat((((mountainData[sideDownOffset]) as UnityScript.Lang.Array)[y]).ToString()) + backCurve * Mathf.Pow(sideDownOffset - i, 2f) + UnityEngine.Random.Range(-noiseAmplitude, noiseAmplitude) * 100);
            }
        }
        // Lead-out rows mirror this from row arrayLength - sideDownOffset - 1, counting distance
        // from arrayLength - sideDownOffset, so the last row reaches a distance of sideDownOffset
        // - 1 and stops just short of the full drop.
        for (int y = 0; y < (arrayWidth + 2 + 1); y++)
        {
            for (int i = (arrayLength - sideDownOffset); i < arrayLength; i++)
            {
                backHeight = UnityBuiltins.parseFloat((((mountainData[arrayLength - sideDownOffset - 1]) as UnityScript.Lang.Array)[y]).ToString()) + GUISettingss.maxLineHeight + downHeight;
                backCurve = -backHeight / Mathf.Pow(sideDownOffset, 2f);
                ((mountainData[i]) as UnityScript.Lang.Array)[y] = (UnityBuiltins.parseFloat((((mountainData[arrayLength - sideDownOffset - 1]) as UnityScript.Lang.Array)[y]).ToString()) + backCurve * Mathf.Pow(i - (arrayLength - sideDownOffset), 2f) + UnityEngine.Random.Range(-noiseAmplitude, noiseAmplitude) * 100);
            }
        }
    }

    public virtual void GenerateMesh()
    {
        // Uses the instance mesh of the MeshFilter that Init added.
        Mesh mesh = ((GetComponent(typeof(MeshFilter)) as MeshFilter)).mesh;
        // The vertex for row i and column y sits at y * arrayLength + i; all index math in this
        // class follows that layout.
        myMeshVertices = new Vector3[arrayLength * (arrayWidth + 2 + 1)];
        int[] triangles = new int[(arrayLength - 1) * (arrayWidth + 2 + 1 - 1) * 6];
        Vector2[] uv = new Vector2[arrayLength * (arrayWidth + 2 + 1)];
        // Assumes evenly spaced track x values: startX places track point j at row j + sideOffset,
        // at that point's own x.
        float deltaX = GUISettingss.currentTrackPoints[1].x - GUISettingss.currentTrackPoints[0].x;
        float startX = GUISettingss.currentTrackPoints[0].x - deltaX * sideOffset;
        // Column y lands at z = lineWidth * (y - baseSideOffset - 0.5), so columns baseSideOffset
        // and baseSideOffset + 1 sit at -0.5 and +0.5 lineWidth around z = 0.
        float startZ = GUISettingss.lineWidth * (-0.5f - baseSideOffset);
        for (int i = 0; i < arrayLength; i++)
        {
            for (int y = 0; y < (arrayWidth + 2 + 1); y++)
                if (i < sideOffset - 10 || i > arrayLength - sideOffset + 9)
                    myMeshVertices[y * arrayLength + i] = new Vector3(startX + i * deltaX + UnityEngine.Random.Range(-noiseAmplitude, noiseAmplitude) * 50, UnityBuiltins.parseFloat((((mountainData[i]) as UnityScript.Lang.Array)[y]).ToString()), startZ + y * GUISettingss.lineWidth);
                else
                    if (y <= baseSideOffset || y > baseSideOffset + 1)
                        myMeshVertices[y * arrayLength + i] = new Vector3(startX + i * deltaX, UnityBuiltins.parseFloat((((mountainData[i]) as UnityScript.Lang.Array)[y]).ToString()), startZ + y * GUISettingss.lineWidth + UnityEngine.Random.Range(-noiseAmplitude, 0) * 80);
                    else
                        myMeshVertices[y * arrayLength + i] = new Vector3(startX + i * deltaX, UnityBuiltins.parseFloat((((mountainData[i]) as UnityScript.Lang.Array)[y]).ToString()), startZ + y * GUISettingss.lineWidth);
        }
        // Two triangles per grid cell, spanning rows i to i + 1 and columns y to y + 1.
        int k = 0;
        for (int i = 0; i < (arrayLength - 1); i++)
        {
            for (int y = 0; y < (arrayWidth + 2 + 1 - 1); y++)
            {
                triangles[k++] = y * arrayLength + i;
                triangles[k++] = (y + 1) * arrayLength + i;
                triangles[k++] = y * arrayLength + i + 1;
                triangles[k++] = (y + 1) * arrayLength + i;
                triangles[k++] = (y + 1) * arrayLength + i + 1;
                triangles[k++] = y * arrayLength + i + 1;
            }
        }
        // UVs stretch the whole grid over 0 to 1 in both directions.
        float uScale = 1f / (arrayLength - 1);
        float vScale = 1f / (arrayWidth + 2 + 1 - 1);
        for (int i = 0; i < (arrayLength); i++)
        {
            for (int y = 0; y < (arrayWidth + 2 + 1); y++)
            {
                uv[y * arrayLength + i] = new Vector2(i * uScale, y * vScale);
            }
        }
        mesh.vertices = myMeshVertices;
        mesh.triangles = triangles;
        mesh.uv = uv;
        renderer.material = MeshMaterial;
        renderer.castShadows = false;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();
    }

    public virtual void GenerateTrack()
    {
        // Example: arrayLength 160 and myColliderOffset 10 give 140 rows, 420 vertices and 139 *
        // 12 triangle indices.
        int length = (arrayLength) - myColliderOffset * 2;
        Mesh mesh = ((myTrackObj.GetComponent(typeof(MeshFilter)) as MeshFilter)).mesh;
        Vector3[] vertices = new Vector3[length * 3];
        int[] triangles = new int[(length - 1) * 2 * 6];
        Vector2[] uv = new Vector2[length * 3];
        float deltaX = GUISettingss.currentTrackPoints[1].x - GUISettingss.currentTrackPoints[0].x;
        for (int i = myColliderOffset; i < arrayLength - myColliderOffset; i++)
        {
            // Copies the three track columns of the finished terrain so the strip matches it
            // exactly, re-indexed from row myColliderOffset.
            for (int y = baseSideOffset; y < (baseSideOffset + 3); y++)
                vertices[(y - baseSideOffset) * length + i - myColliderOffset] = myMeshVertices[y * arrayLength + i];
        }
        int k = 0;
        for (int i = myColliderOffset; i < arrayLength - myColliderOffset - 1; i++)
        {
            for (int y = baseSideOffset; y < (baseSideOffset + 3 - 1); y++)
            {
                triangles[k++] = (y - baseSideOffset) * length + i - myColliderOffset;
                triangles[k++] = (y - baseSideOffset + 1) * length + i - myColliderOffset;
                triangles[k++] = (y - baseSideOffset) * length + i + 1 - myColliderOffset;
                triangles[k++] = (y - baseSideOffset + 1) * length + i - myColliderOffset;
                triangles[k++] = (y - baseSideOffset + 1) * length + i + 1 - myColliderOffset;
                triangles[k++] = (y - baseSideOffset) * length + i + 1 - myColliderOffset;
            }
        }
        float uScale = 1f / (length - 1);
        // v is 0, 0.5 and 1 across the three columns.
        float vScale = 1f / (3 - 1);
        for (int i = myColliderOffset; i < (arrayLength - myColliderOffset); i++)
        {
            for (int y = baseSideOffset; y < (baseSideOffset + 3); y++)
                uv[(y - baseSideOffset) * length + i - myColliderOffset] = new Vector2((i - myColliderOffset) * uScale, (y - baseSideOffset) * vScale);
        }
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uv;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        // Called here so the edge strip is rebuilt on each activation once myMeshVertices exists.
        GenerateCollider2();
    }

    public virtual void GenerateCollider()
    {
        Vector3 point1 = new Vector3();
        Vector3 point2 = new Vector3();
        Vector3 segment = new Vector3();
        float angle = 0f;
        float scaleX = 0f;
        // A new container under this object's parent; DeactivateTerrain destroys it along with all
        // its boxes.
        myColliderObj = new GameObject("ColliderContainer").transform;
        myColliderObj.parent = transform.parent;
        myColliderObj.position = Vector3.zero;
        // Walks consecutive vertex pairs of column baseSideOffset from row myColliderOffset - 1,
        // one box per pair; myColliderOffset must be at least 1 for the first index to be
        // non-negative.
        for (int i = myColliderOffset - 1; i < (arrayLength - myColliderOffset + 1); i++)
        {
            point1 = myMeshVertices[baseSideOffset * arrayLength + i];
            point2 = myMeshVertices[baseSideOffset * arrayLength + i + 1];
            segment = point2 - point1;
            // The length is taken before z is set, so z does not affect it; setting z to 200 then
            // moves the box centre 100 units along +z from the vertex.
            scaleX = segment.magnitude;
            segment.z = 200f;
            // Tilt about z in degrees; e.g. a rise of 10 over a run of 10 gives 45 degrees and a
            // length of about 14.14.
            angle = 180 / Mathf.PI * Mathf.Atan2(segment.y, segment.x);
            segment = point1 + segment * 0.5f;
            intCubeCol = (GameObject) Instantiate(cubeCol, segment, Quaternion.Euler(0, 0, angle));
            // The shift follows the box's own tilted up axis, not world y, so it stays
            // perpendicular to the slope.
            intCubeCol.transform.position = intCubeCol.transform.position - intCubeCol.transform.up * 12.5f;
            intCubeCol.transform.parent = myColliderObj.transform;
            // Only x is stretched to the segment length; the prefab's y and z scale are kept.
            intCubeCol.transform.localScale = new Vector3(scaleX, intCubeCol.transform.localScale.y, intCubeCol.transform.localScale.z);
            {
                var reference = intCubeCol.GetComponent(typeof(BoxCollider)) as BoxCollider;
                if (null != reference) reference.material = physMaterial;
            }
        }
    }

    public virtual void CreateFirstBlendmap()
    {
        // Builds a 256x256 alpha mask from its own fractal settings; it replaces the perlin and
        // fractal fields, which ActivateTerrain recreates.
        blendTexture = new Texture2D(256, 256);
        float delta = 0.0f;
        float lacu = 6.280000f;
        float h1 = 0.5800f;
        float octa = 8.319f;
        float off = 1.040f;
        float scale = 0.0900f;
        perlin = new Perlin();
        float value = 0f;
        fractal = new FractalNoise(h1, lacu, octa, perlin);
        for (int x = 0; x < 256; x++)
        {
            for (int y = 0; y < 256; y++)
            {
                // Time.deltaTime does not change within one frame, so the offset is the same for
                // every pixel.
                delta = Time.deltaTime;
                value = fractal.HybridMultifractal((x * scale + delta * 0.6f), (y * scale + delta * 0.6f), off);
                // Values below 0.3 become fully transparent and values above 0.6 fully opaque;
                // anything in between stays as sampled.
                if (value < 0.3f)
                    value = 0f;
                if (value > 0.6f)
                    value = 1f;
                Color c = new Color(1f, 1f, 1f, value);
                blendTexture.SetPixel(x, y, c);
            }
        }
        blendTexture.Apply();
        renderer.material.SetTexture("_BlendMap1", blendTexture);
    }

    public virtual void CreateTrackmap()
    {
        // One pixel per grid row and column, arrayWidth + 2 pixels tall.
        trackTexture = new Texture2D(arrayLength, arrayWidth + 2);
        float alpha = 0f;
        for (int x = 0; x < arrayLength; x++)
        {
            for (int y = 0; y < (arrayWidth + 2); y++)
            {
                alpha = 1;
                // Transparent on the two pixel rows matching the columns around the track centre,
                // e.g. rows 5 and 6 for baseSideOffset 5, and opaque elsewhere.
                if ((y == baseSideOffset) || (y == baseSideOffset + 1))
                    alpha = 0;
                Color c = new Color(1f, 1f, 1f, alpha);
                trackTexture.SetPixel(x, y, c);
            }
        }
        trackTexture.Apply();
        renderer.material.SetTexture("_TrackMap", trackTexture);
    }

    public virtual void GenerateCollider2()
    {
        // Builds a two-row strip mesh on a new object parented to this one at its local origin.
        collider2 = new GameObject();
        collider2.transform.parent = transform;
        collider2.transform.localPosition = Vector3.zero;
        Mesh mesh = new Mesh();
        Vector3[] vertices = new Vector3[arrayLength * 2];
        int[] triangles = new int[(arrayLength - 1) * 1 * 6];
        Vector2[] uv = new Vector2[arrayLength * 2];
        int row = 0;
        int side = 0;
        for (row = 0; row < arrayLength; row++)
        {
            for (side = 0; side < 2; side++)
                if (side == 0)
                {
                    // Side 0 takes column 0's position and height but uses column baseSideOffset's
                    // z, so each row pair shares z and the strip hangs from the track edge down to
                    // the outer edge height.
                    vertices[row] = myMeshVertices[row];
                    vertices[row].z = myMeshVertices[baseSideOffset * arrayLength + row].z;
                }
                else
                    vertices[arrayLength + row] = myMeshVertices[baseSideOffset * arrayLength + row];
        }
        int index = 0;
        int i = 0;
        int k = 0;
        // A single quad strip between the two rows.
        for (i = 0; i < (arrayLength - 1); i++)
        {
            for (k = 0; k < 1; k++)
            {
                triangles[index++] = k * arrayLength + i;
                triangles[index++] = (k + 1) * arrayLength + i;
                triangles[index++] = k * arrayLength + i + 1;
                triangles[index++] = (k + 1) * arrayLength + i;
                triangles[index++] = (k + 1) * arrayLength + i + 1;
                triangles[index++] = k * arrayLength + i + 1;
            }
        }
        float uScale = 1f / (arrayLength - 1);
        float vScale = 1f / (1);
        for (i = 0; i < arrayLength; i++)
        {
            for (k = 0; k < 2; k++)
                uv[k * arrayLength + i] = new Vector2(i * uScale, k * vScale);
        }
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uv;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        ((collider2.AddComponent(typeof(MeshFilter))) as MeshFilter).mesh = mesh;
        MeshRenderer meshRend = ((collider2.AddComponent(typeof(MeshRenderer))) as MeshRenderer);
        meshRend.material = MeshMaterial;
        meshRend.castShadows = false;
        meshRend.receiveShadows = false;
    }

    public virtual void Main()
    {
    }
}
