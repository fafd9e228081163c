/*
 * Builds a mountain terrain around a track whose heights come from
 * GUISettingss.currentTrackPoints. ActivateTerrain fills a height grid, shapes its slopes with
 * parabolas and fractal noise, and turns it into several objects: the terrain mesh, a three-column
 * track mesh on the "Collider" child, a vertical strip mesh and a chain of box colliders. It also
 * builds a track mask texture. The grid (mountainData) and the vertex array (myMeshVertices) are
 * shared state, and each step reads what the one before wrote, so the call order in
 * ActivateTerrain matters. Init must run first, because it adds the MeshFilter components and
 * derives the two smaller offsets from sideOffset.
 */
using System;
using UnityEngine;

[Serializable]
public class MountainChain : MonoBehaviour
{
	/// <summary>
	/// Prefab instantiated once per track segment in GenerateCollider; it must carry a BoxCollider,
	/// because that component's material is set on each copy.
	/// </summary>
	public GameObject cubeCol;
	/// <summary>
	/// Grid columns on the near side of the three track columns; the track occupies columns
	/// baseSideOffset to baseSideOffset + 2.
	/// </summary>
	public int baseSideOffset;
	/// <summary>
	/// Padding rows added before and after the track points. It must be at least 17:
	/// GenerateCollider reads vertex row arrayLength - sideOffset + 16, which stays inside the
	/// array only then.
	/// </summary>
	public int sideOffset;
	/// <summary>
	/// Extra depth added to maxLineHeight when computing how far the near side and the grid ends
	/// drop.
	/// </summary>
	public float heightOffset;
	public Material MeshMaterial;
	public PhysicMaterial physMaterial;
	/// <summary>
	/// Scales the z spacing of the far-side columns; Init replaces any value that is not above zero
	/// with 1.
	/// </summary>
	public float mountainWidthFactor;
	/// <summary>
	/// These five values feed FractalNoise in ActivateTerrain, and offset and scale are also used
	/// when sampling it in SmoothCurve; CreateSecondBlendmap uses its own local copies instead.
	/// </summary>
	public float lacunarity = 6.18f;
	public float h = 0.69f;
	public float octaves = 8.379f;
	public float offset = 0.75f;
	public float scale = 0.09f;
	public GameObject treeToInstance;
	private GameObject collider2;
	private GameObject intCubeCol;
	/// <summary>
	/// Height grid of arrayLength rows, each an array of arrayWidth + 3 floats; values are read
	/// back through ToString and parseFloat.
	/// </summary>
	private UnityScript.Lang.Array mountainData;
	private bool isActive;
	/// <summary>
	/// One grid row per track point plus sideOffset padding rows at each end.
	/// </summary>
	private int arrayLength;
	/// <summary>
	/// Columns shaped by the slope passes; the three ridge columns after it are not counted here.
	/// </summary>
	private int arrayWidth;
	private float TerrainAmplitude;
	/// <summary>
	/// End rows below this distance from either grid end are bent downward in SmoothCurve.
	/// </summary>
	private int sideDownOffset;
	private Perlin perlin;
	private FractalNoise fractal;
	private GameObject myTrackObj;
	private Transform myColliderObj;
	/// <summary>
	/// Rows trimmed from each end for the track mesh and the box colliders.
	/// </summary>
	private int myColliderOffset;
	/// <summary>
	/// Terrain vertices stored column-major: the vertex for row i, column j sits at j * arrayLength
	/// + i. GenerateTrack, GenerateCollider and GenerateCollider2 all index it this way.
	/// </summary>
	private Vector3[] myMeshVertices;
	private Texture2D blendTexture;
	private Texture2D trackTexture;
	private bool isLoaded;

	public virtual void Init ()
	{
		// Throws if there is no child named "Collider".
		myTrackObj = transform.Find ("Collider").gameObject;
		gameObject.AddComponent (typeof(MeshFilter));
		gameObject.AddComponent ("MeshRenderer");
		myTrackObj.AddComponent (typeof(MeshFilter));
		
		// Example: sideOffset 20 gives sideDownOffset 10 and myColliderOffset 5.
		sideDownOffset = sideOffset - 10;
		myColliderOffset = sideOffset - 15;
		
		
		// The negated test also catches NaN, which is replaced by 1 as well.
		if (!(mountainWidthFactor > 0))
			mountainWidthFactor = 1;
	}
	
	public virtual void ActivateTerrain ()
	{
		// Runtime textures are Unity objects, and dropping the reference does not free them, so
		// the old ones are destroyed before new ones are built.
		if (blendTexture)
			UnityEngine.Object.Destroy (blendTexture);
		if (trackTexture)
			UnityEngine.Object.Destroy (trackTexture);
		
		perlin = new Perlin ();
		fractal = new FractalNoise (h, lacunarity, octaves, perlin);
		isActive = true;
		// Each step needs the output of the one before it. GenerateTrack and GenerateCollider read
		// myMeshVertices, so GenerateMesh must run before them.
		Create2DArray ();
		SmoothCurve ();
		GenerateMesh ();
		GenerateTrack ();
		GenerateCollider ();
		CreateTrackmap ();
	}
	
	public virtual void DeactivateTerrain ()
	{
		// When the terrain is not active, Init runs instead of any teardown.
		if (isActive == true) {
			isActive = false;
			(GetComponent (typeof(MeshFilter)) as MeshFilter).mesh.Clear ();
			(myTrackObj.GetComponent (typeof(MeshFilter)) as MeshFilter).mesh.Clear ();
			UnityEngine.Object.Destroy (myColliderObj.gameObject);
			// The strip mesh was made with new Mesh in GenerateCollider2, so it is destroyed
			// explicitly; destroying its GameObject does not free it.
			UnityEngine.Object.Destroy ((collider2.GetComponent (typeof(MeshFilter)) as MeshFilter).sharedMesh);
			UnityEngine.Object.Destroy (collider2);
		} else
			Init ();
	}

	public virtual void Create2DArray ()
	{
		UnityScript.Lang.Array grid = new UnityScript.Lang.Array ();
		
		// Example: 100 track points with sideOffset 20 give 140 rows; baseSideOffset 10 gives
		// arrayWidth 23, and each row holds 26 values.
		arrayLength = GUISettingss.currentTrackPoints.Length + sideOffset * 2;
		arrayWidth = (baseSideOffset * 2) + 3;

		float slopeBase = GUISettingss.currentTrackPoints [1].y - GUISettingss.currentTrackPoints [0].y;
		float slopeEnd = GUISettingss.currentTrackPoints [GUISettingss.currentTrackPoints.Length - 4].y - GUISettingss.currentTrackPoints [GUISettingss.currentTrackPoints.Length - 5].y;
		
		// Middle row i takes the height of track point i - sideOffset, so row 20 reads point 0
		// when sideOffset is 20.
		for (int i = 0; i < arrayLength; i++) {
			grid [i] = new UnityScript.Lang.Array ();
			// The three extra columns past arrayWidth start at 0 or an end height; the ridge pass
			// in SmoothCurve overwrites them.
			for (int j = 0; j < arrayWidth + 2 + 1; j++) {
				(grid [i] as UnityScript.Lang.Array) [j] = 0f;
				
				// Leading padding rows copy the first track height and trailing rows the last one.
				if (i < sideOffset)
					(grid [i] as UnityScript.Lang.Array) [j] = GUISettingss.currentTrackPoints [0].y; 
				else if (i >= arrayLength - sideOffset)
					(grid [i] as UnityScript.Lang.Array) [j] = GUISettingss.currentTrackPoints [GUISettingss.currentTrackPoints.Length - 1].y; 
				else if (j == baseSideOffset || j == baseSideOffset + 1 || j == baseSideOffset + 2)
					if (i >= sideOffset)
						(grid [i] as UnityScript.Lang.Array) [j] = GUISettingss.currentTrackPoints [i - sideOffset].y; 				
				
			}
			
		}
		
		mountainData = grid;
	}

	public virtual void SmoothCurve ()
	{
	

		float curveDist = 0;
		float curveHeight = 0;
		float leftWallDist = arrayWidth * 0.5f;
		float leftWallHeight = 2.5f;
		float parabolaFactor = -leftWallHeight / (leftWallDist * leftWallDist);
		
		float farRise = 0;
		
		// The first pass covers rows sideDownOffset to arrayLength - sideDownOffset - 1. Rows
		// outside that range are rebuilt by the end passes below.
		int i = sideDownOffset;
		int j = 0;
		while (i < arrayLength - sideDownOffset) {
			j = 0;
			while (j < arrayWidth) {
				// The near side falls away from the track height. Example: with baseSideOffset 10,
				// column 0 gets factor 9.75² / 100 = 0.950625 of the drop, landing close to
				// -(maxLineHeight + heightOffset).
				if (j < baseSideOffset) {
					curveDist = UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [i] as UnityScript.Lang.Array) [baseSideOffset]).ToString ()) + GUISettingss.maxLineHeight + heightOffset;
					curveHeight = -curveDist / Mathf.Pow (baseSideOffset, 2);
					
					(mountainData [i] as UnityScript.Lang.Array) [j] = UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [i] as UnityScript.Lang.Array) [baseSideOffset]).ToString ()) + curveHeight * Mathf.Pow (baseSideOffset - j - 0.25f, 2);
				} else if (j > baseSideOffset + 2) {
					// farRise is chosen so that at the last column (arrayWidth - 1), where the
					// squared ratio is 1, the height becomes 0.25 * maxLineHeight plus the noise
					// term, whatever the track height.
					farRise = GUISettingss.maxLineHeight * 0.25f - UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [i] as UnityScript.Lang.Array) [baseSideOffset]).ToString ());
					// Sampling at Time.time shifts the noise, so each activation produces
					// different far-side slopes.
					farRise += 100 * (fractal.HybridMultifractal (i * scale + Time.time, j * scale + Time.time, offset));
					// Parabola coefficient for the far side: the slope rises from the track edge
					// (column baseSideOffset + 2) by farRise * ((j - baseSideOffset - 2) /
					// baseSideOffset)^2.
					parabolaFactor = farRise / Mathf.Pow (baseSideOffset, 2);
					
					(mountainData [i] as UnityScript.Lang.Array) [j] = UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [i] as UnityScript.Lang.Array) [baseSideOffset]).ToString ()) + parabolaFactor * Mathf.Pow (j - baseSideOffset - 2, 2);
				}
				j++;
			}
			i++;
		}
		
		UnityScript.Lang.Array averageRightSide = new UnityScript.Lang.Array ();
		float averageResult = 0;
		int k = 0;
		
		i = sideDownOffset;
		while (i < arrayLength - sideDownOffset) {
			
			
			if (i < sideDownOffset + 6 || i >= arrayLength - sideDownOffset - 6)
				averageResult = UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [i] as UnityScript.Lang.Array) [arrayWidth - 1]).ToString ()); 
			else {
				averageResult = 0;
				k = i - 6;
				while (k <= i + 6) {
					
					averageResult += UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [k] as UnityScript.Lang.Array) [arrayWidth - 1]).ToString ());
					k++;
				}
				averageResult = averageResult / 13;
				
			}
				
			averageRightSide [i - sideDownOffset] = averageResult;
			
			
			i++;
		}
		
		 // -- Left Side
		 
		j = 0;
		
		
		// For every column, rows 0 to sideDownOffset - 1 curve down from row sideDownOffset. At
		// row 0 the ratio is 1, so the height becomes exactly -(maxLineHeight + heightOffset).
		while (j < arrayWidth + 2 + 1) {
			i = 0;
			while (i < sideDownOffset) {
				curveDist = UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [sideDownOffset] as UnityScript.Lang.Array) [j]).ToString ()) + GUISettingss.maxLineHeight + heightOffset;
				curveHeight = -curveDist / Mathf.Pow (sideDownOffset, 2);
				
				(mountainData [i] as UnityScript.Lang.Array) [j] = UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [sideDownOffset] as UnityScript.Lang.Array) [j]).ToString ()) + curveHeight * Mathf.Pow (sideDownOffset - i, 2);
				i++;
			}
			
			j++;
		}
		
		 //-- Right Side
		j = 0;
		while (j < arrayWidth + 2 + 1) {
			// Rows after the shaped range curve down from row arrayLength - sideDownOffset - 1.
			// The first of them keeps that row's height; with sideDownOffset 10, the last gets
			// 81/100 of the drop.
			i = arrayLength - sideDownOffset;
			while (i < arrayLength) {
				curveDist = UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [arrayLength - sideDownOffset - 1] as UnityScript.Lang.Array) [j]).ToString ()) + GUISettingss.maxLineHeight + heightOffset;
				curveHeight = -curveDist / Mathf.Pow (sideDownOffset, 2);
				
				(mountainData [i] as UnityScript.Lang.Array) [j] = UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [arrayLength - sideDownOffset - 1] as UnityScript.Lang.Array) [j]).ToString ()) + curveHeight * Mathf.Pow (i - arrayLength + sideDownOffset, 2);
				i++;
			}
			j++;
		}
		
		
		float ridgeHeight = 0;
		
		i = 0;
		// Runs over every row after the end passes, so the ridge follows the lowered ends. The
		// three extra columns sit 150, 250 and 150 above the last slope column.
		while (i < arrayLength) {
			j = arrayWidth;
			while (j < (arrayWidth + 2 + 1)) {
				if (j == arrayWidth) {
					ridgeHeight = UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [i] as UnityScript.Lang.Array) [arrayWidth - 1]).ToString ()) + 150;
					(mountainData [i] as UnityScript.Lang.Array) [j] = ridgeHeight;
					
				} else if (j == arrayWidth + 1) {
					ridgeHeight = UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [i] as UnityScript.Lang.Array) [arrayWidth - 1]).ToString ()) + 250;
					(mountainData [i] as UnityScript.Lang.Array) [j] = ridgeHeight;
					
				} else if (j == arrayWidth + 2) {
					ridgeHeight = UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [i] as UnityScript.Lang.Array) [arrayWidth - 1]).ToString ()) + 150;
					(mountainData [i] as UnityScript.Lang.Array) [j] = ridgeHeight;
				}
				
				j++;
			}
			i++;
		}
	}
	
	public virtual void GenerateMesh ()
	{
		Mesh mesh = (GetComponent (typeof(MeshFilter)) as MeshFilter).mesh;
		myMeshVertices = new Vector3[arrayLength * (arrayWidth + 2 + 1)];
		int[] triangles = new int[(arrayLength - 1) * (arrayWidth + 2 + 1 - 1) * 6];
		Vector2[] uvs = new Vector2[arrayLength * (arrayWidth + 2 + 1)];
		
		// Rows are spaced along x by the gap between the first two track points.
		float slopeFactor = GUISettingss.currentTrackPoints [1].x - GUISettingss.currentTrackPoints [0].x;
		
		// Starting sideOffset gaps early puts row sideOffset at the first track point's x when the
		// points are evenly spaced.
		float xStartMesh = GUISettingss.currentTrackPoints [0].x - slopeFactor * (sideOffset);
		float yStartMesh = ((mountainWidthFactor) * GUISettingss.lineWidth * (-1 - baseSideOffset));
		
		float aux = (baseSideOffset);
		
		//generate Mesh
		for (int i = 0; i < arrayLength; i++) {
			for (int j = 0; j < arrayWidth + 2 + 1; j++) {
				if (j < baseSideOffset) {
					myMeshVertices [j * arrayLength + i] = new Vector3 (xStartMesh + i * (slopeFactor), UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [i] as UnityScript.Lang.Array) [j]).ToString ()), yStartMesh / mountainWidthFactor + j * GUISettingss.lineWidth * (mountainWidthFactor));
				}
				
				// Columns up to baseSideOffset + 2 end with z = lineWidth * (j - baseSideOffset -
				// 1), putting the track at -lineWidth, 0 and lineWidth. Farther columns get
				// mountainWidthFactor * lineWidth * (j - baseSideOffset - 2); with factor 1,
				// column baseSideOffset + 3 shares z = lineWidth with the track's outer edge.
				if (j > baseSideOffset + 2) {
					aux = (j) * 1.0f;
					myMeshVertices [j * arrayLength + i] = new Vector3 (xStartMesh + i * (slopeFactor), UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [i] as UnityScript.Lang.Array) [j]).ToString ()), yStartMesh + (j - 1) * GUISettingss.lineWidth * (mountainWidthFactor));
				} else
					myMeshVertices [j * arrayLength + i] = new Vector3 (xStartMesh + i * (slopeFactor), UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [i] as UnityScript.Lang.Array) [j]).ToString ()), yStartMesh / mountainWidthFactor + j * GUISettingss.lineWidth);
					
			}
			
		}
		
		int tIndex = 0;
		
		// Each grid cell becomes two triangles over its four corners, giving 6 indices per cell.
		for (int i = 0; i < arrayLength - 1; i++) {
			for (int j = 0; j < (arrayWidth + 2 + 1 - 1); j++) {
				triangles [tIndex++] = j * arrayLength + i;
				triangles [tIndex++] = (j + 1) * arrayLength + i;
				triangles [tIndex++] = j * arrayLength + i + 1;
				triangles [tIndex++] = (j + 1) * arrayLength + i;
				triangles [tIndex++] = (j + 1) * arrayLength + i + 1;
				triangles [tIndex++] = j * arrayLength + i + 1;
			}
		}
		
		// u runs from 0 to 1 along the rows and v from 0 to 1 across the columns.
		float uStep = 1.0f / (arrayLength - 1);
		float vStep = 1.0f / (arrayWidth + 2 + 1 - 1);
		
		for (int i = 0; i < arrayLength; i++) {
			for (int j = 0; j < (arrayWidth + 2 + 1); j++) {
				uvs [(j * arrayLength + i)] = new Vector2 (i * uStep, j * vStep);
			}
		}
		
		
		// Vertices are assigned before triangles, because Unity rejects triangle indices beyond
		// the current vertex count.
		mesh.vertices = myMeshVertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		renderer.material = MeshMaterial;
		renderer.castShadows = false;
		mesh.RecalculateNormals ();
		mesh.RecalculateBounds ();
		mesh.Optimize ();
	}

	public virtual void GenerateTrack ()
	{
		//array with new tracklength
		int myColLength = arrayLength - myColliderOffset * 2;
		
		Mesh mesh = (myTrackObj.GetComponent (typeof(MeshFilter)) as MeshFilter).mesh;
		// Example: sideOffset 20 gives myColliderOffset 5, so 140 rows shrink to 130, the track
		// point count plus 30.
		Vector3[] trackVertices = new Vector3 [(myColLength) * (2 + 1)];
		int[] triangles = new int[(myColLength - 1) * (2) * 6];
		Vector2[] uvs = new Vector2 [(myColLength) * (2 + 1)];
		
		//generate local trackVertices
		float slopeFactor = GUISettingss.currentTrackPoints [1].x - GUISettingss.currentTrackPoints [0].x;
		
		// Copies the three track columns of the terrain vertices, so the track mesh lies exactly
		// on the terrain surface.
		for (int i = myColliderOffset; i < arrayLength - myColliderOffset; i++) {
			for (int j = baseSideOffset; j < baseSideOffset + 3; j++) {
				trackVertices [(j - baseSideOffset) * myColLength + i - myColliderOffset] = myMeshVertices [j * arrayLength + i];
			}
		}
		
		int tIndex = 0;
		
		//generate triangles
		for (int i = myColliderOffset; i < arrayLength - myColliderOffset - 1; i++) {
			for (int j = baseSideOffset; j < baseSideOffset + 3 - 1; j++) {
				triangles [tIndex++] = (j - baseSideOffset) * myColLength + i - myColliderOffset;
				triangles [tIndex++] = (j - baseSideOffset + 1) * myColLength + i - myColliderOffset;
				triangles [tIndex++] = (j - baseSideOffset) * myColLength + i + 1 - myColliderOffset;
				
				triangles [tIndex++] = (j - baseSideOffset + 1) * myColLength + i - myColliderOffset;
				triangles [tIndex++] = (j - baseSideOffset + 1) * myColLength + i + 1 - myColliderOffset;
				triangles [tIndex++] = (j - baseSideOffset) * myColLength + i + 1 - myColliderOffset;
			}
		}
		
		//generate uvs
		float uStep = 1.0f / (myColLength - 1);
		// v takes the values 0, 0.5 and 1 across the three track columns.
		float vStep = 0.5f;
		
		//generate UVs
		for (int i = myColliderOffset; i < arrayLength - myColliderOffset; i++) {
			for (int j = baseSideOffset; j < baseSideOffset + 3; j++) {
				uvs [(j - baseSideOffset) * myColLength + i - myColliderOffset] = new Vector2 ((i - myColliderOffset) * uStep,
			(j - baseSideOffset) * vStep);
			}
		}
		
		mesh.vertices = trackVertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.RecalculateNormals ();
		mesh.RecalculateBounds ();
		
		// The strip mesh depends on myMeshVertices, which is already set at this point.
		GenerateCollider2 ();
	}
	
	public virtual void GenerateCollider ()
	{
		Vector3 startPoint;
		Vector3 endPoint;
		Vector3 vectorBetweenPoint;
		float zRotation;
		float lengthOfVector;
		
		// The container sits beside this object under the same parent. DeactivateTerrain destroys
		// it, together with every box inside.
		myColliderObj = new GameObject ("ColliderContainer").transform;
		myColliderObj.parent = transform.parent;
		myColliderObj.position = Vector3.zero;
		
		// One box per edge along column baseSideOffset (z = -lineWidth). The range starts one row
		// before the trimmed range and ends one row after it.
		for (int i = myColliderOffset - 1; i < arrayLength - myColliderOffset + 1; i++) {
			startPoint = myMeshVertices [baseSideOffset * arrayLength + i];
			endPoint = myMeshVertices [baseSideOffset * arrayLength + i + 1];
			vectorBetweenPoint = endPoint - (startPoint);
			// The length is taken before z is changed, so it measures the true segment and sets
			// the box's x scale.
			lengthOfVector = vectorBetweenPoint.magnitude;
			// Setting z to 200 moves the midpoint below 100 units along z from the start vertex.
			vectorBetweenPoint.z = 200;
			// The slope angle in degrees comes from rise over run. Example: rise 1 over run 1
			// gives 45.
			zRotation = 180f / (Mathf.PI) * Mathf.Atan2 (vectorBetweenPoint.y, vectorBetweenPoint.x);
			vectorBetweenPoint = startPoint + (vectorBetweenPoint) * 0.5f;
			intCubeCol = UnityEngine.Object.Instantiate (cubeCol, vectorBetweenPoint, Quaternion.Euler (0, 0, zRotation)) as GameObject;
			// Shifts the box 12.5 units down along its own tilted up axis, perpendicular to the
			// slope.
			intCubeCol.transform.position -= intCubeCol.transform.up * 12.5f;
			intCubeCol.transform.parent = myColliderObj.transform;
			intCubeCol.transform.localScale = new Vector3 (lengthOfVector, intCubeCol.transform.localScale.y, intCubeCol.transform.localScale.z);
			(intCubeCol.GetComponent (typeof(BoxCollider)) as Collider).material = physMaterial;
			
		}
	}
	
	public virtual void CreateSecondBlendmap ()
	{
		// Each grid cell becomes a 3 x 6 pixel block; blockX and blockY step by the block size.
		blendTexture = new Texture2D (arrayLength * 3, (arrayWidth + 2) * 6);
		
		float aux = 0;
		
		// These locals shadow the fields of the same names, so the blend map noise differs from
		// the terrain noise.
		float lacunarity = 6.28f;
		float h = 0.58f;
		float octaves = 8.319f;
		
		float offset = 1.04f;
		float scale = 0.09f;
		
		// This replaces the perlin and fractal fields that ActivateTerrain created.
		perlin = new Perlin ();
		fractal = new FractalNoise (h, lacunarity, octaves, perlin);
		
		float heightDifference = 0;
		float averageHD = 0;
		
		int pixelX = 0;
		int pixelY = 0;
		
		int blockY = 0;
		int blockX = 0;
		
		Color col = new Color (1, 1, 1, 1);
		
		float alpha = 0;
		
		int i = 0;
		while (i < arrayLength) {
			for (int j = 0; j < arrayWidth + 2; j++) {
				// Column baseSideOffset + 2 and everything beyond it compare each height with the
				// column before. Ridge columns differ by 150 and then 100, so they take the noisy
				// branch.
				if (j >= baseSideOffset + 2) {
					heightDifference = UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [i] as UnityScript.Lang.Array) [j]).ToString ()) - UnityScript.Lang.UnityBuiltins.parseFloat (((mountainData [i] as UnityScript.Lang.Array) [j - 1]).ToString ());
					
					
					// Steps of 200 or more (or NaN) get a flat alpha of 0.6.
					if (!(Mathf.Abs (heightDifference) < 200)) {
						pixelX = blockX;
						while (pixelX < blockX + 3) {
							pixelY = blockY;
							while (pixelY < blockY + 6) {
								col = new Color (1, 1, 1, 0.6f);
								blendTexture.SetPixel (pixelX, pixelY, col);
								pixelY++;
							}
							pixelX++;
						}
					} else {
						pixelX = blockX;
						while (pixelX < blockX + 3) {
							pixelY = blockY;
							while (pixelY < blockY + 6) {
								var delta = Time.deltaTime;
								
								// The second term grows with the pixel's row inside the block.
								// Example: a step of 100 at row 5 adds 0.005 * 100 * 0.05 * 5 =
								// 0.125.
								alpha = fractal.HybridMultifractal(pixelX * scale + delta * 0.6f, pixelY * scale + delta * 0.6f, offset) * 0.3f + 0.005f * Mathf.Abs (heightDifference) * 0.05f * (pixelY - blockY);
								
								col = new Color (1, 1, 1, alpha);
								blendTexture.SetPixel (pixelX, pixelY, col);
								pixelY++;
							}
							pixelX++;
						}
					}
				}

				else if (j < baseSideOffset) {
					pixelX = blockX;
					while (pixelX < blockX + 3) {
						pixelY = blockY;
						while (pixelY < blockY + 6) {
							var delta = Time.deltaTime;
							
							alpha = fractal.HybridMultifractal(pixelX * scale + delta * 0.6f, pixelY * scale + delta * 0.6f, offset) * 0.3f;
							
							col = new Color (1, 1, 1, alpha);
							blendTexture.SetPixel (pixelX, pixelY, col);
							pixelY++;
						}
						pixelX++;
					}
				} else {
					// Only columns baseSideOffset and baseSideOffset + 1 reach this branch and are
					// painted fully opaque.
					pixelX = blockX;
					while (pixelX < blockX + 3) {
						pixelY = blockY;
						while (pixelY < blockY + 6) {
							col = new Color (1, 1, 1, 1);
							blendTexture.SetPixel (pixelX, pixelY, col);
							pixelY++;
						}
						pixelX++;
					}

				}
				// Texture x follows grid rows and y follows columns: 3 pixels per row and 6 per
				// column.
				blockY += 6;
			}
			
			blockX += 3;
			blockY = 0;
			
			i++;
		}
		
		blendTexture.Apply ();
		renderer.material.SetTexture ("_BlendMap1", blendTexture);
	}
	
	public virtual void CreateTrackmap ()
	{
		// One pixel per grid cell, with x as the row and y as the column.
		trackTexture = new Texture2D (arrayLength, arrayWidth + 2);
		
		float alpha = 0;
		
		for (int i = 0; i < arrayLength; i++) {
			for (int j = 0; j < arrayWidth + 2; j++) {
				
				alpha = 1;
				// Alpha 0 marks the two track columns; every other pixel stays at 1.
				if (j == baseSideOffset || j == baseSideOffset + 1)
					alpha = 0;
				
				Color col = new Color (1, 1, 1, alpha);
				trackTexture.SetPixel (i, j, col);
			}
		}
		trackTexture.Apply ();
		renderer.material.SetTexture ("_TrackMap", trackTexture);
	}
	
	public virtual void GenerateCollider2 ()
	{
		// Created fresh on each activation; DeactivateTerrain destroys it.
		collider2 = new GameObject ();
		collider2.transform.parent = transform;
		collider2.transform.localPosition = Vector3.zero;
		
		Mesh mesh = new Mesh ();
		Vector3[] stripVertices = new Vector3 [(arrayLength) * (2)];
		int[] triangles = new int[(arrayLength - 1) * (1) * 6];
		Vector2[] uvs = new Vector2 [(arrayLength) * (2)];
		
		int j = 0;
		int k = 0;
		
		k = 0;
		while (k < arrayLength) {
			j = 0;
			while (j < 2) {
				if (j == 0) {
					// The bottom edge takes column 0's x and height but column baseSideOffset's z,
					// so the strip is a vertical wall under the track's near edge.
					stripVertices [k] = myMeshVertices [k];
					stripVertices [k].z = myMeshVertices [baseSideOffset * arrayLength + k].z;
				} else
					stripVertices [(arrayLength + k)] = myMeshVertices [baseSideOffset * arrayLength + k];
				j++;
			}
			k++;
		}
		int tIndex = 0;
		
		int g = 0;
		int i = 0;
		i = 0;
		// The strip is one cell wide, so each row contributes one quad of two triangles.
		while (i < arrayLength - 1) {
			k = 0;
			while (k < (1)) {
				triangles [tIndex++] = k * arrayLength + i;
				triangles [tIndex++] = (k + 1) * arrayLength + i;
				triangles [tIndex++] = k * arrayLength + i + 1;
				
				triangles [tIndex++] = (k + 1) * arrayLength + i;
				triangles [tIndex++] = (k + 1) * arrayLength + i + 1;
				triangles [tIndex++] = k * arrayLength + i + 1;
				k++;
			}
			i++;
		}
		
		float uStep = 1.0f / (arrayLength - 1);
		float vStep = 1.0f;
		
		g = 0;
		j = 0;
		g = 0;
		while (g < arrayLength) {
			j = 0;
			while (j < 2) {
				uvs [(j * arrayLength + g)] = new Vector2 (g * uStep, j * vStep);
				j++;
			}
			g++;
		}
		
		mesh.vertices  = stripVertices ;
		mesh.triangles = triangles ;
		mesh.uv = uvs ;
		mesh.RecalculateNormals ();
		mesh.RecalculateBounds ();
		(collider2.AddComponent (typeof(MeshFilter)) as MeshFilter).mesh = mesh;
		
		// The strip only gets a renderer, using the terrain material with shadows off.
		MeshRenderer stripRenderer = (collider2.AddComponent (typeof(MeshRenderer)) as MeshRenderer);
		stripRenderer.material = MeshMaterial;
		stripRenderer.castShadows = false;
		stripRenderer.receiveShadows = false;
	}

	public virtual void Main ()
	{
	}
}
