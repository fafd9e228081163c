/*
 * Deforms the rock's mesh once at start by scaling each distinct vertex position by a random
 * factor. It then rebuilds normals and bounds, refits the collider, and picks a material by the
 * terrain index.
 */
using UnityEngine;

[System.Serializable]
public  class RockRandomizer : MonoBehaviour
{
    public  float noiseAmplitude;
    public  Material[] materiales;
    private MeshCollider myCollider;

    public  virtual void Start()
    {
        Mesh myMesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
        Vector3[] newVertices = myMesh.vertices;
        Vector3[] oldVertices = myMesh.vertices;
        myCollider = (MeshCollider)GetComponent(typeof(MeshCollider));
        // Convex is switched off while the mesh is edited and switched back on after the new mesh
        // is assigned.
        myCollider.convex = false;
        bool found = false;
        // A position that already appeared earlier reuses that earlier copy's scaled value, so
        // coincident vertices stay joined; the compare uses the unmodified oldVertices.
        for (int i = 0; i < newVertices.Length; i++)
        {
            found = false;
            for (int j = 0; j < i; j++)
            {
                if (oldVertices[j] == oldVertices[i])
                {
                    newVertices[i] = newVertices[j];
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                // The factor lies between 0.75 and noiseAmplitude; with noiseAmplitude 1.25, a
                // vertex 1 unit from the pivot ends up between 0.75 and 1.25 units away.
                newVertices[i] = newVertices[i] * UnityEngine.Random.Range(0.75f, noiseAmplitude);
            }
        }
        myMesh.vertices = newVertices;
        myMesh.RecalculateNormals();
        myMesh.RecalculateBounds();
        myCollider.sharedMesh = myMesh;
        myCollider.convex = true;
        // materiales is indexed by GetTerrainIndex, so it needs an entry for every index that call
        // can return.
        GetComponent<Renderer>().material = materiales[((TerrainControl)GameObject.Find("Terrains").GetComponent(typeof(TerrainControl))).GetTerrainIndex()];
    }
}
