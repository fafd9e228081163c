/*
 * Switches the race between four terrain generators held in terrains, with slots fixed by type: 0
 * is MountainChain, 1 DesertDunes, 2 MountainPath and any other index WoodTrack. ActivateTerrain
 * tears all four down, builds the chosen one, applies the matching skybox, replaces the start and
 * end markers and respawns birds. currentIndex then selects the material and obstacle sound the
 * getters return, and ReloadTerrain rebuilds that terrain without touching markers or birds.
 */
using System;
using UnityEngine;

[Serializable]
public class TerrainControl : MonoBehaviour
{
    public GameObject starterPoint;
    public GameObject enderPoint;
    /// <summary>
    /// Expected to hold four entries in the order above; skyboxes, birds, obstaclesMaterials and
    /// obstacleSounds are indexed in step with it.
    /// </summary>
    public GameObject[] terrains;
    public Transform lightPost;
    public float postHeight;
    public int numOfPosts;
    public Material[] skyboxes;
    public AudioClip[] obstacleSounds;
    public Texture2D[] imagesTerrain;
    public GameObject[] obstaclesTerrain;
    public Material[] obstaclesMaterials;
    public Material[] postMaterials;
    public GameObject[] birds;
    /// <summary>
    /// Index of the last activated terrain; 0 until ActivateTerrain builds one.
    /// </summary>
    private int currentIndex;
    private String startPointName = "StartGoal";
    private String endPointName = "EndGoal";

    /// <summary>
    /// Deactivates every generator first, which also runs each one's Init on its first call, so
    /// only the chosen terrain stays built.
    /// </summary>
    public virtual void ActivateTerrain(int index)
    {
        (terrains[0].GetComponent(typeof(MountainChain)) as MountainChain).DeactivateTerrain();
        (terrains[1].GetComponent(typeof(DesertDunes)) as DesertDunes).DeactivateTerrain();
        (terrains[2].GetComponent(typeof(MountainPath)) as MountainPath).DeactivateTerrain();
        (terrains[3].GetComponent(typeof(WoodTrack)) as WoodTrack).DeactivateTerrain();
        // In the Game scene, the first activation uses the menu's selectedTerrain when it is in
        // range, overriding the passed index.
        if ((Application.loadedLevelName == "Game") && GUISettingss.firstTime && (GUISettingss.selectedTerrain < terrains.Length))
            index = GUISettingss.selectedTerrain;
        // An out-of-range index leaves every terrain torn down and skips the skybox, markers and
        // birds.
        if (index < terrains.Length)
        {
            // Trees from the previous terrain are removed by tag.
            GameObject[] remainingTrees = GameObject.FindGameObjectsWithTag("Tree");
            foreach (GameObject remTree in remainingTrees)
                Destroy(remTree);
            if (index == 0)
            {
                (terrains[index].GetComponent(typeof(MountainChain)) as MountainChain).ActivateTerrain();
            }
            else
                if (index == 1)
                {
                    (terrains[index].GetComponent(typeof(DesertDunes)) as DesertDunes).ActivateTerrain();
                }
                else
                    if (index == 2)
                    {
                        (terrains[index].GetComponent(typeof(MountainPath)) as MountainPath).ActivateTerrain();
                    }
                    else
                    {
                        (terrains[index].GetComponent(typeof(WoodTrack)) as WoodTrack).ActivateTerrain();
                    }
            RenderSettings.skybox = skyboxes[index];
            currentIndex = index;
            GameObject startPoint = GameObject.Find("StartPoint");
            GameObject endPoint = GameObject.Find("EndPoint");
            // Old markers are looked up by name before the new copies take the same names.
            Destroy(GameObject.Find(startPointName));
            Destroy(GameObject.Find(endPointName));
            GameObject goalMarker = ((GameObject) Instantiate(starterPoint, startPoint.transform.position, Quaternion.identity));
            goalMarker.name = startPointName;
            startPoint.renderer.enabled = false;
            // The start marker sits 100 units before StartPoint along x and the end marker 100
            // units after EndPoint; the original point renderers are hidden.
            goalMarker.transform.position = new Vector3((goalMarker.transform.position.x - 100f), goalMarker.transform.position.y, goalMarker.transform.position.z);
            goalMarker = ((GameObject) Instantiate(enderPoint, endPoint.transform.position, Quaternion.identity));
            goalMarker.name = endPointName;
            goalMarker.transform.position = new Vector3(goalMarker.transform.position.x + 100f, goalMarker.transform.position.y, goalMarker.transform.position.z);
            endPoint.renderer.enabled = false;
            GameObject[] birdsRemaining = GameObject.FindGameObjectsWithTag("Bird");
            foreach (GameObject bird in birdsRemaining)
                Destroy(bird);
            if ((!GUISettingss.fastRender) && (Application.loadedLevelName == "Game"))
            {
                // Random.Range with ints excludes the upper bound, giving 10 to 29 birds.
                int numBirds = UnityEngine.Random.Range(10, 30);
                for (int birdIndex = 0; birdIndex < numBirds; birdIndex++)
                {
                    GameObject newBird = (GameObject) Instantiate(birds[index], new Vector3(UnityEngine.Random.Range((-GUISettingss.birdLimitX * 0.8f), (GUISettingss.birdLimitX * 0.8f)), (GUISettingss.birdLimitY * 1.5f), UnityEngine.Random.Range((-GUISettingss.birdLimitZ * 0.7f), (GUISettingss.birdLimitZ * 0.7f))), Quaternion.identity);
                    // Only the first bird keeps its AudioSource, so only one bird call plays.
                    if (birdIndex > 0)
                    {
                        AudioSource audios = ((AudioSource) newBird.GetComponentInChildren(typeof(AudioSource)));
                        Destroy(audios);
                    }
                }
            }
        }
        // Cleared even when the index was out of range, so the menu choice applies only once.
        GUISettingss.firstTime = false;
    }

    /// <summary>
    /// Rebuilds the current terrain in place; markers, birds and trees stay as they are.
    /// </summary>
    public virtual void ReloadTerrain()
    {
        if (currentIndex == 0)
        {
            (terrains[currentIndex].GetComponent(typeof(MountainChain)) as MountainChain).DeactivateTerrain();
            (terrains[currentIndex].GetComponent(typeof(MountainChain)) as MountainChain).ActivateTerrain();
        }
        else
            if (currentIndex == 1)
            {
                (terrains[currentIndex].GetComponent(typeof(DesertDunes)) as DesertDunes).DeactivateTerrain();
                (terrains[currentIndex].GetComponent(typeof(DesertDunes)) as DesertDunes).ActivateTerrain();
            }
            else
                if (currentIndex == 2)
                {
                    (terrains[currentIndex].GetComponent(typeof(MountainPath)) as MountainPath).DeactivateTerrain();
                    (terrains[currentIndex].GetComponent(typeof(MountainPath)) as MountainPath).ActivateTerrain();
                }
                else
                {
                    (terrains[currentIndex].GetComponent(typeof(WoodTrack)) as WoodTrack).DeactivateTerrain();
                    (terrains[currentIndex].GetComponent(typeof(WoodTrack)) as WoodTrack).ActivateTerrain();
                }
        RenderSettings.skybox = skyboxes[currentIndex];
    }

    /// <summary>
    /// Returns the array itself, not a copy.
    /// </summary>
    public virtual Texture2D[] GetTerrainImages()
    {
        return imagesTerrain;
    }

    public virtual GameObject[] GetTerrainObjects()
    {
        return obstaclesTerrain;
    }

    /// <summary>
    /// Both this and GetObstacleSound follow currentIndex, so they reflect the last activation.
    /// </summary>
    public virtual Material GetMaterial()
    {
        return obstaclesMaterials[currentIndex];
    }

    public virtual int GetTerrainIndex()
    {
        return currentIndex;
    }

    public virtual AudioClip GetObstacleSound()
    {
        return obstacleSounds[currentIndex];
    }

    public virtual void Main()
    {
    }
}
