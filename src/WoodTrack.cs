using System;
using UnityEngine;

/// <summary>
/// The "Coaster" landscape (terrain slot 3): a wooden deck laid along
/// GUISettingss.currentTrackPoints, with a board frame under it and one box collider per segment.
/// Nothing but the line is shaped, so it needs no noise.
/// </summary>
[Serializable]
public class WoodTrack : MonoBehaviour
{
    public GameObject cubeCol;
    // Flat rows added before and after the line, so the start and end goals stand on the deck.
    public int sideOffset = 10;
    // How far the side boards reach down from the deck.
    public float frameHeight = 150f;
    public Material MeshMaterial;
    public PhysicMaterial physMaterial;
    private bool isActive;
    private GameObject myTrackObj;
    private Transform myColliderObj;
    private GameObject intCubeCol;
    private Vector3[] deckPoints;

    public virtual void Init()
    {
        // Requires a child named "Collider" for the deck mesh, like the other terrains.
        myTrackObj = transform.Find("Collider").gameObject;
        gameObject.AddComponent(typeof(MeshFilter));
        gameObject.AddComponent("MeshRenderer");
        myTrackObj.AddComponent(typeof(MeshFilter));
    }

    /// <summary>
    /// The deck points feed the frame, the deck and the colliders, so they are made first.
    /// </summary>
    public virtual void ActivateTerrain()
    {
        isActive = true;
        CreateDeckPoints();
        GenerateMesh();
        GenerateTrack();
        GenerateCollider();
        // The padded points are only needed while building.
        deckPoints = null;
    }

    /// <summary>
    /// Called on every terrain switch. When inactive it runs Init instead, so the first call adds
    /// the MeshFilter components that ActivateTerrain later expects.
    /// </summary>
    public virtual void DeactivateTerrain()
    {
        if (isActive)
        {
            isActive = false;
            ((MeshFilter) GetComponent(typeof(MeshFilter))).mesh.Clear();
            ((MeshFilter) myTrackObj.GetComponent(typeof(MeshFilter))).mesh.Clear();
            Destroy(myColliderObj.gameObject);
        }
        else
            Init();
    }

    /// <summary>
    /// The line with sideOffset level points at each end, one x step apart; the step comes from the
    /// first pair. For example, 100 points with sideOffset 10 give 120 deck points.
    /// </summary>
    public virtual void CreateDeckPoints()
    {
        Vector3[] line = GUISettingss.currentTrackPoints;
        float stepX = line[1].x - line[0].x;
        deckPoints = new Vector3[line.Length + sideOffset * 2];
        for (int i = 0; i < deckPoints.Length; i++)
        {
            if (i < sideOffset)
                deckPoints[i] = new Vector3(line[0].x - stepX * (sideOffset - i), line[0].y, 0);
            else if (i >= sideOffset + line.Length)
                deckPoints[i] = new Vector3(line[line.Length - 1].x + stepX * (i - sideOffset - line.Length + 1), line[line.Length - 1].y, 0);
            else
                deckPoints[i] = new Vector3(line[i - sideOffset].x, line[i - sideOffset].y, 0);
        }
    }

    /// <summary>
    /// The frame: four columns per deck point, near board bottom and top, far board top and
    /// bottom, stored column-major (column * length + row) like the other terrains.
    /// </summary>
    public virtual void GenerateMesh()
    {
        Mesh mesh = ((MeshFilter) GetComponent(typeof(MeshFilter))).mesh;
        int length = deckPoints.Length;
        float[] z = new float[] {-GUISettingss.lineWidth, -GUISettingss.lineWidth, GUISettingss.lineWidth, GUISettingss.lineWidth};
        float[] drop = new float[] {frameHeight, 0, 0, frameHeight};
        Vector3[] vertices = new Vector3[length * 4];
        Vector2[] uv = new Vector2[length * 4];
        for (int i = 0; i < length; i++)
        {
            for (int c = 0; c < 4; c++)
            {
                vertices[c * length + i] = new Vector3(deckPoints[i].x, deckPoints[i].y - drop[c], z[c]);
                uv[c * length + i] = new Vector2(i, c / 3f);
            }
        }
        mesh.vertices = vertices;
        mesh.triangles = GridTriangles(length, 4);
        mesh.uv = uv;
        renderer.material = MeshMaterial;
        renderer.castShadows = false;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// The deck on the "Collider" child: three columns across at -lineWidth, 0 and lineWidth. U
    /// counts segments, so the plank texture repeats once per segment.
    /// </summary>
    public virtual void GenerateTrack()
    {
        Mesh mesh = ((MeshFilter) myTrackObj.GetComponent(typeof(MeshFilter))).mesh;
        int length = deckPoints.Length;
        Vector3[] vertices = new Vector3[length * 3];
        Vector2[] uv = new Vector2[length * 3];
        for (int i = 0; i < length; i++)
        {
            for (int c = 0; c < 3; c++)
            {
                vertices[c * length + i] = new Vector3(deckPoints[i].x, deckPoints[i].y, (c - 1) * GUISettingss.lineWidth);
                uv[c * length + i] = new Vector2(i, c * 0.5f);
            }
        }
        mesh.vertices = vertices;
        mesh.triangles = GridTriangles(length, 3);
        mesh.uv = uv;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// One box per deck segment, centred on it at z 0, rotated to its slope, scaled to its length
    /// and lowered 12.5 along its up axis so the top of a 25-tall box lies on the deck.
    /// </summary>
    public virtual void GenerateCollider()
    {
        myColliderObj = new GameObject("ColliderContainer").transform;
        myColliderObj.parent = transform.parent;
        myColliderObj.position = Vector3.zero;
        for (int i = 0; i < deckPoints.Length - 1; i++)
        {
            Vector3 segment = deckPoints[i + 1] - deckPoints[i];
            float angle = Mathf.Rad2Deg * Mathf.Atan2(segment.y, segment.x);
            intCubeCol = (GameObject) Instantiate(cubeCol, deckPoints[i] + segment * 0.5f, Quaternion.Euler(0f, 0f, angle));
            intCubeCol.transform.position = intCubeCol.transform.position - intCubeCol.transform.up * 12.5f;
            intCubeCol.transform.parent = myColliderObj;
            Vector3 scale = intCubeCol.transform.localScale;
            scale.x = segment.magnitude;
            intCubeCol.transform.localScale = scale;
            ((BoxCollider) intCubeCol.GetComponent(typeof(BoxCollider))).material = physMaterial;
        }
    }

    // Two triangles per grid cell, wound like the other terrains' meshes.
    private static int[] GridTriangles(int length, int columns)
    {
        int[] triangles = new int[(length - 1) * (columns - 1) * 6];
        int k = 0;
        for (int i = 0; i < length - 1; i++)
        {
            for (int c = 0; c < columns - 1; c++)
            {
                triangles[k++] = c * length + i;
                triangles[k++] = (c + 1) * length + i;
                triangles[k++] = c * length + i + 1;
                triangles[k++] = (c + 1) * length + i;
                triangles[k++] = (c + 1) * length + i + 1;
                triangles[k++] = c * length + i + 1;
            }
        }
        return triangles;
    }

    public virtual void Main()
    {
    }
}
