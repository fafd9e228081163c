using System;

/// <summary>
/// One placed obstacle of a track. The name is kept whole: "prefix-index" picks the prefab from
/// TerrainControl.GetTerrainObjects(), and a bridge carries its far end after it as
/// "prefix-index*x*y*z*down", which TrackElementControl reads back.
/// </summary>
[Serializable]
public class TrackObstacle
{
    public string name;
    public float[] position = new float[3];			//x, y, z
    public float[] rotation = new float[3];			//Euler angles
    public float scale = 50;						//50 normal piece, 100 big piece (see TrackElementControl.Resize)
    public bool isDynamic;							//False: the piece is fixed and merged with the static meshes

    public TrackObstacle()
    {
    }
}
