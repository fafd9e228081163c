/*
 * Lets the player draw a track line with the mouse and renders it as a vertical ribbon mesh. While
 * the button is held in line-edit mode, Update extends the line toward the cursor in equal x
 * steps; on release it bends the last segment toward endPoint within the allowed steepness and
 * marks the line ended. Every frame Update rebuilds the mesh from the LineSection list. The
 * SmoothCurve coroutine, started in Start, rewrites the point heights with a moving average
 * whenever movAvgLength changes after the line has ended, and publishes them in
 * GUISettingss.currentTrackPoints. SetPoints rebuilds the line from those stored points.
 */
using UnityEngine;
using UnityScript.Lang;
using System;
using Array = UnityScript.Lang.Array;

/// <summary>
/// One vertex pair of the ribbon: a base point plus the direction along which the top edge sits
/// height units above it.
/// </summary>
[Serializable]
public class LineSection
{
    public Vector3 point;
    public Vector3 upDir;

    public LineSection() {}
}

[Serializable]
[RequireComponent(typeof(MeshFilter))]
public class LineTracer : MonoBehaviour
{
    /// <summary>
    /// The first and last points of the line are pinned to these objects.
    /// </summary>
    public GameObject startingPoint;
    public GameObject endPoint;
    /// <summary>
    /// Shortest accepted step from the last point to the cursor.
    /// </summary>
    public float minDistance;
    /// <summary>
    /// x spacing between generated points; when the line ends, GUISettingss.blockSize is set to
    /// four times this value.
    /// </summary>
    public float minSmoothDistance;
    public float height;
    public Color lineColor;
    /// <summary>
    /// Minimum angle in degrees between any segment and vertical, which limits steepness.
    /// </summary>
    public float minAngle;
    /// <summary>
    /// Half-width of the smoothing window; the window spans 2*movAvgLength+1 points.
    /// </summary>
    public int movAvgLength;
    private float prevminSmoothDistance;
    /// <summary>
    /// Window size last applied; smoothing reruns only when movAvgLength differs from it.
    /// </summary>
    private float prevMovAvgLength;
    private float vectAngle;
    private bool isUpPeack;
    private float angleStep;
    /// <summary>
    /// Screen position of the world origin, captured once; its z is the depth at which mouse
    /// positions are projected into the world.
    /// </summary>
    private Vector3 screenSpace;
    /// <summary>
    /// points holds the LineSections used for the mesh and the smoothed heights; tempPoints holds
    /// matching Vector3 copies whose y values keep the drawn heights that feed the moving average.
    /// </summary>
    private Array points;
    private Array tempPoints;
    private LineSection tempPoint;
    private Mesh mesh;
    private Vector3[] vertices;
    private Color[] colors;
    private Vector2[] uv;
    private Vector3 cursorPoint;
    private Vector3 deltaV3;
    private Vector3 deltaV3a;
    private Vector3 deltaV3b;
    private Vector3 vector1;
    private Vector3 vector2;
    private float distCounter;
    private int i;
    private int j;
    private int k;
    private Vector3 subPoint;
    private float deltaM;
    private LineSection previousSection;
    private LineSection currentSection;
    private Matrix4x4 localSpaceTransform;
    private Vector3 upDir;
    private float angle;
    private Vector3 newPos;
    private int[] triangles;
    private float sma;
    private int pointIndex;
    private Vector3[] tempPointsArr;

    public virtual void Start ()
    {
        screenSpace = Camera.main.WorldToScreenPoint(new Vector3(0, 0, 0));
        mesh = ((MeshFilter) this.GetComponent(typeof(MeshFilter))).mesh;
        // ResetValues needs the mesh and startingPoint; the coroutine runs for the life of the
        // component.
        ResetValues();
        StartCoroutine(SmoothCurve());
    }

    /// <summary>
    /// Restarts the line with a single seed point at startingPoint, keeping both lists one-to-one;
    /// resetting prevMovAvgLength to 0 lets the next finished line be smoothed.
    /// </summary>
    public virtual void ResetValues()
    {
        prevminSmoothDistance = 0;
        prevMovAvgLength = 0;
        points = new Array();
        tempPoints = new Array();
        mesh = ((MeshFilter) this.GetComponent(typeof(MeshFilter))).mesh;
        mesh.Clear();
        tempPoint = new LineSection();
        tempPoint.point = startingPoint.transform.position;
        tempPoint.upDir = Vector3.up;
        tempPoints.Push(tempPoint.point);
        points.Push(tempPoint);
    }

    public virtual void Update()
    {
        // A retrace request clears the line once and consumes the flag.
        if(GUISettingss.retrace)
        {
            ResetValues();
            GUISettingss.retrace = false;
            ((TerrainControl) GameObject.Find("Terrains").GetComponent(typeof(TerrainControl))).ActivateTerrain(1000);
        }
        ((MeshRenderer) this.GetComponent(typeof(MeshRenderer))).enabled = !GUISettingss.isTerrainLoaded;
        // While a save, load or help screen is open, or isTrackOfNewVersion is set, nothing is
        // rebuilt and the mesh keeps its last shape.
        if(GUISettingss.isSaving || GUISettingss.isLoading || GUISettingss.isHelping || GUISettingss.isTrackOfNewVersion) return;
        tempPointsArr = (Vector3[])tempPoints.ToBuiltin(typeof(Vector3));
        // With only the seed point, its entry follows startingPoint.
        if(tempPointsArr.Length == 1) tempPointsArr[0] = startingPoint.transform.position;
        if(GUISettingss.isLineEdit && !GUISettingss.lineEnded)
        {
            deltaM = 0;
            subPoint = Vector3.zero;
            if(Input.GetKey(KeyCode.Mouse0))
            {
                // Projects the mouse onto the plane at the world origin's screen depth.
                cursorPoint = Camera.main.ScreenToWorldPoint(new Vector3 (Input.mousePosition.x, Input.mousePosition.y, screenSpace.z));
                if(IsValidPoint(cursorPoint))
                {
                    // Slope from the last point to the cursor; it is used only when the cursor is
                    // more than one step ahead in x, so a zero dx adds nothing.
                    deltaV3 = cursorPoint - tempPointsArr[tempPoints.length-1];
                    deltaM = deltaV3.y/deltaV3.x;
                    subPoint = new Vector3(minSmoothDistance, (minSmoothDistance*deltaM));
                    distCounter = 0;
                    // Adds ceil(dx/minSmoothDistance) points: with dx 25 and step 10, distCounter
                    // is 2.5 and three points are added at +10, +20 and +30 in x, the last one
                    // overshooting the cursor by 5 along the same slope.
                    if(deltaV3.x > minSmoothDistance)
                    {
                        distCounter = deltaV3.x/minSmoothDistance;
                        i = 0;
                        while(i < distCounter)
                        {
                            tempPoint = new LineSection();
                            tempPoint.point = tempPointsArr[tempPoints.length-1] + subPoint;
                            tempPoint.upDir = Vector3.up;
                            tempPoints.Push(tempPoint.point + Vector3.zero);
                            points.Push(tempPoint);
                            // Refreshing the array makes the next step start from the point just
                            // added.
                            tempPointsArr = (Vector3[])tempPoints.ToBuiltin(typeof(Vector3));
                            i++;
                        }
                    }
                }
            }else
            {
                // Releasing the button ends the line, but only if at least one point has been
                // added past the seed.
                if(points.length > 1)
                {
                    GUISettingss.lineEnded = true;
                    angle = Vector3.Angle(endPoint.transform.position - (points[points.length - 1] as LineSection).point, Vector3.up);
                    newPos = endPoint.transform.position;
                    // If the last segment would be steeper than minAngle from vertical, endPoint
                    // is moved so the segment makes exactly minAngle; with minAngle 45 and dx 100
                    // it ends 100 above or below the last point.
                    if(angle < minAngle)
                    {
                        newPos.y = (points[points.length - 1] as LineSection).point.y + (newPos.x - (points[points.length - 1] as LineSection).point.x)/Mathf.Tan(Mathf.Deg2Rad*minAngle);
                    }else if(angle > (180 - minAngle))
                    {
                        newPos.y = (points[points.length - 1] as LineSection).point.y - (newPos.x - (points[points.length - 1] as LineSection).point.x)/Mathf.Tan(Mathf.Deg2Rad*minAngle);
                    }
                    endPoint.transform.position = newPos;
                    // The gap to endPoint is then filled with the same stepping used while
                    // drawing.
                    deltaV3 = endPoint.transform.position - tempPointsArr[tempPoints.length-1];
                    deltaM = deltaV3.y/deltaV3.x;
                    subPoint = new Vector3(minSmoothDistance, (minSmoothDistance*deltaM));
                    distCounter = 0;
                    if(deltaV3.x > minSmoothDistance)
                    {
                        distCounter = deltaV3.x/minSmoothDistance;
                        i = 0;
                        while(i < distCounter)
                        {
                            tempPoint = new LineSection();
                            tempPoint.point = tempPointsArr[tempPoints.length-1] + subPoint;
                            tempPoint.upDir = Vector3.up;
                            tempPoints.Push(tempPoint.point + Vector3.zero);
                            points.Push(tempPoint);
                            tempPointsArr = (Vector3[])tempPoints.ToBuiltin(typeof(Vector3));
                            i++;
                        }
                    }
                    GUISettingss.blockSize = minSmoothDistance*4;
                }
            }
        }
        // The mesh is rebuilt from scratch every frame; with fewer than two points it stays empty.
        mesh.Clear();
        if(points.length < 2) return;
        // While drawing, a temporary point at the cursor makes the ribbon reach the mouse; it is
        // popped again once the arrays are built.
        if(!GUISettingss.lineEnded)
        {
            tempPoint = new LineSection();
            tempPoint.point = Camera.main.ScreenToWorldPoint(new Vector3 (Input.mousePosition.x, Input.mousePosition.y, screenSpace.z));
            tempPoint.upDir = Vector3.up;
            points.Push(tempPoint);
        }
        vertices = new Vector3[points.length*2];
        colors = new Color[points.length*2];
        uv = new Vector2[points.length*2];
        previousSection = points[0] as LineSection;
        currentSection = points[0] as LineSection;
        // Vertices are stored in this object's local space; the first point is then pinned to
        // startingPoint and, once the line has ended, the last to endPoint.
        localSpaceTransform = this.transform.worldToLocalMatrix;
        (points[0] as LineSection).point = startingPoint.transform.position;
        if(GUISettingss.lineEnded) (points[points.length-1] as LineSection).point = endPoint.transform.position;
        i = 0;
        while(i < points.length)
        {
            previousSection = currentSection;
            currentSection = points[i] as LineSection;
            upDir = currentSection.upDir;
            // Point i gives vertex 2i on the line and vertex 2i+1 height units along upDir; u
            // follows local x, and v is 0 on the bottom edge and 1 on the top.
            vertices[i*2+0] = localSpaceTransform.MultiplyPoint(currentSection.point);
            vertices[i*2+1] = localSpaceTransform.MultiplyPoint(currentSection.point + upDir*height);
            uv[i*2+0] = new Vector2(vertices[i*2+0].x, 0);
            uv[i*2+1] = new Vector2(vertices[i*2+1].x, 1);
            colors[i*2+0] = lineColor;
            colors[i*2+1] = lineColor;
            i++;
        }
        // Store the triangles
        triangles = new int[(points.length-1)*2*3];
        // Each segment i joins vertices 2i to 2i+3 with two triangles; 3 points give 6 vertices,
        // 12 indices and 2 quads.
        i = 0;
        while(i < triangles.Length/6){
            // This part creates a quad (2 triangles)
            triangles[i*6+0] = i*2;
            triangles[i*6+1] = i*2+1;
            triangles[i*6+2] = i*2+2;
            triangles[i*6+3] = i*2+2;
            triangles[i*6+4] = i*2+1;
            triangles[i*6+5] = i*2+3;
            i++;
        }
        if(!GUISettingss.lineEnded) points.Pop();
        // Vertices are assigned before triangles so that every index refers to an existing vertex
        // after Clear.
        mesh.vertices = vertices;
        mesh.colors = colors;
        mesh.uv = uv;
        mesh.triangles = triangles;
    }

    /// <summary>
    /// Checked once per frame; it acts only after the line has ended and movAvgLength differs from
    /// the last applied value.
    /// </summary>
    public virtual System.Collections.IEnumerator SmoothCurve()
    {
        while (true)
        {
            if(GUISettingss.lineEnded && prevMovAvgLength != movAvgLength)
            {
                // A window below 1 is raised to 1.
                if(movAvgLength <= 0) movAvgLength = 1;
                sma = 0;
                GUISettingss.currentTrackPoints = new Vector3[points.length];
                tempPointsArr = (Vector3[])tempPoints.ToBuiltin(typeof(Vector3));
                j = 0;
                while(j < tempPointsArr.Length)
                {
                    // The first and last movAvgLength points keep their current height, since a
                    // full window would run past the ends; with movAvgLength 2 and 10 points, j 2
                    // to 7 become the mean of the five drawn heights j-2 to j+2, and 0, 1, 8 and 9
                    // stay as they are.
                    if(j < movAvgLength || j >= tempPointsArr.Length - movAvgLength) sma = (points[j] as LineSection).point.y;
                    else
                    {
                        sma = 0;
                        k = j-movAvgLength;
                        while(k <= j+movAvgLength)
                        {
                            // Heights are read from tempPoints, which smoothing leaves untouched,
                            // so applying a new window does not compound earlier ones.
                            sma = sma + tempPointsArr[k].y;
                            k = k + 1;
                        }
                        sma = sma/((movAvgLength*2)+1);
                    }
                    (points[j] as LineSection).point.y = sma;
                    GUISettingss.currentTrackPoints[j] = (points[j] as LineSection).point;
                    j = j + 1;
                }
                prevMovAvgLength = movAvgLength;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Accepts a candidate only if its y is within plus or minus maxLineHeight, its x is not behind
    /// the last point and lies between startingPoint+400 and endPoint-400, the step is at least
    /// minDistance, and its angle from vertical is between minAngle and 180-minAngle; otherwise it
    /// returns false.
    /// </summary>
    public virtual bool IsValidPoint(Vector3 newPoint)
    {
        // Keeps the seed point on startingPoint while nothing has been drawn.
        if(tempPoints.length == 1)
        {
            tempPoints[0] = startingPoint.transform.position;
            (points[0] as LineSection).point = startingPoint.transform.position;
        }
        if(newPoint.y <= GUISettingss.maxLineHeight && newPoint.y >= -GUISettingss.maxLineHeight)
        {
            if(newPoint.x >= (points[points.length-1] as LineSection).point.x)
            {
                if(newPoint.x <= endPoint.transform.position.x - 400)
                {
                    if(newPoint.x >= startingPoint.transform.position.x + 400)
                    {
                        deltaV3 = newPoint - (points[points.length-1] as LineSection).point;
                        vectAngle = Vector3.Angle(deltaV3, Vector3.up);
                        if(deltaV3.magnitude >= minDistance)
                        {
                            if(vectAngle >= minAngle && vectAngle <= (180 - minAngle))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Rebuilds both lists from GUISettingss.currentTrackPoints, which must hold at least one
    /// point, and marks the line ended; matching prevMovAvgLength to movAvgLength stops the
    /// coroutine from smoothing these heights again, and they become the base heights for any later
    /// window change.
    /// </summary>
    public virtual void SetPoints()
    {
        GUISettingss.lineEnded = true;
        points = new Array();
        tempPoints = new Array();
        prevMovAvgLength = movAvgLength;
        pointIndex = 0;
        while(pointIndex < GUISettingss.currentTrackPoints.Length)
        {
            tempPoint = new LineSection();
            tempPoint.point = GUISettingss.currentTrackPoints[pointIndex];
            tempPoint.upDir = Vector3.up;
            tempPoints.Push(tempPoint.point);
            points.Push(tempPoint);
            pointIndex = pointIndex + 1;
        }
        // The end objects are moved onto the stored ends so that the per-frame pinning keeps those
        // points in place.
        startingPoint.transform.position = GUISettingss.currentTrackPoints[0];
        endPoint.transform.position = GUISettingss.currentTrackPoints[GUISettingss.currentTrackPoints.Length-1];
    }
}
