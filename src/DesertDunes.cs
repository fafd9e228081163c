/*
 * Builds dune terrain around a track line. It smooths the track points and lays them into a height
 * grid, with padding rows before and after them and slope columns on either side. It then shapes
 * the sides and ends with parabolas and fractal noise, and turns the grid into a rendered mesh.
 * From that mesh it cuts the three-column track strip into the child "Collider" object, adds a
 * skirt under the track's low-z edge and lines that edge with box colliders. ActivateTerrain
 * chains these steps through shared fields; DeactivateTerrain tears them down and restores the
 * offsets that generation enlarges.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class DesertDunes : MonoBehaviour {
	public GameObject cubeCol;
	/// <summary>
	/// Columns on the low-z side of the track; Create2DArray enlarges this in place and
	/// DeactivateTerrain restores it from savedBaseSideOffset.
	/// </summary>
	public int baseSideOffset;
	/// <summary>
	/// Padding rows before and after the track points; enlarged by Create2DArray and restored on
	/// deactivation like baseSideOffset.
	/// </summary>
	public int sideOffset;
	public int lineSmoothFactor;
	/// <summary>
	/// 1 selects SmoothSingle; larger values widen the grid and select SmoothMore, which adds a
	/// noise band beyond the high-z slope.
	/// </summary>
	public int extensionFactor;
	public float heightOffset;
	public Material MeshMaterial;
	public PhysicMaterial physMaterial;
	public float mountainWidthFactor;
	public float lacunarity;
	public float h;
	public float octaves;
	public float offset;
	public float scaleX;
	public float scaleY;
	private GameObject collider2;
	private Vector3[] innerArray;
	/// <summary>
	/// Captured in Init before baseSideOffset is enlarged; GenerateMesh uses it to centre the track
	/// columns on z = 0.
	/// </summary>
	private float origBaseOffset;
	private GameObject intCubeCol;
	/// <summary>
	/// Height grid: arrayLength rows along the track, each an Array of arrayWidth + 3 floats across
	/// it.
	/// </summary>
	private Array mountainData;
	private bool isActive;
	private int arrayLength;
	private int arrayWidth;
	private int savedBaseSideOffset;
	private int savedSideOffset;
	private float TerrainAmplitude;
	private int sideDownOffset;
	private Perlin perlin;
	private FractalNoise fractal;
	private GameObject myTrackObj;
	private Transform myColliderObj;
	/// <summary>
	/// Rows trimmed from each end of the track strip and collider chain; Init takes it from
	/// sideOffset before Create2DArray enlarges that.
	/// </summary>
	private int myColliderOffset;
	/// <summary>
	/// Terrain vertices in column-major order (index col * arrayLength + row), read again by
	/// GenerateTrack, GenerateCollider and GenerateCollider2.
	/// </summary>
	private Vector3[] myMeshVertices;
	private Texture2D blendTexture;
	private Texture2D trackTexture;
	private bool isLoaded;
	/// <summary>
	/// Set once Create2DArray has enlarged the offsets, so DeactivateTerrain knows to restore them.
	/// </summary>
	private bool hasChanged;

	public DesertDunes () {
		extensionFactor = 1;
		lacunarity = 6.18f;
		h = 0.69f;
		octaves = 8.379f;
		offset = 0.75f;
		scaleX = 0.02f;
		scaleY = 0.1f;
	}

	/// <summary>
	/// Must run before ActivateTerrain: it captures the unenlarged offsets and finds the child
	/// named "Collider" that receives the track mesh. It also adds the mesh components the
	/// generators read. A non-positive mountainWidthFactor becomes 1, so GenerateMesh never divides
	/// by zero or a negative factor.
	/// </summary>
	public virtual void Init () {
		if (extensionFactor < 1) {
			extensionFactor = 1;
		}
		savedBaseSideOffset = baseSideOffset;
		savedSideOffset = sideOffset;
		origBaseOffset = baseSideOffset + 1;
		myTrackObj = transform.Find("Collider").gameObject;
		gameObject.AddComponent(typeof(MeshFilter));
		gameObject.AddComponent("MeshRenderer");
		myTrackObj.AddComponent(typeof(MeshFilter));
		// Create2DArray replaces this with sideOffset - 15, taken from the enlarged sideOffset.
		sideDownOffset = sideOffset - 10;
		myColliderOffset = sideOffset - 15;
		if (!(mountainWidthFactor > 0)) {
			mountainWidthFactor = 1;
		}
	}

	public virtual void ActivateTerrain () {
		if (blendTexture) {
			Destroy(blendTexture);
		}
		if (trackTexture) {
			Destroy(trackTexture);
		}
		// New noise objects each time; the noise samples also add Time.time, so each activation
		// gives different dunes.
		perlin = new Perlin();
		fractal = new FractalNoise(h, lacunarity, octaves, perlin);
		isActive = true;
		// Order matters. The grid must exist before it is shaped, and GenerateMesh fills
		// myMeshVertices, which GenerateTrack and GenerateCollider read. innerArray is dropped
		// only after GenerateMesh has taken its spacing.
		Create2DArray();
		SmoothCurve();
		GenerateMesh();
		GenerateTrack();
		GenerateCollider();
		innerArray = null;
	}

	/// <summary>
	/// When active, it restores the enlarged offsets, clears both meshes and destroys the collider
	/// container and the skirt object with its mesh. When inactive, it runs Init instead.
	/// </summary>
	public virtual void DeactivateTerrain () {
		if (isActive) {
			if (hasChanged) {
				sideOffset = savedSideOffset;
				baseSideOffset = savedBaseSideOffset;
			}
			hasChanged = false;
			isActive = false;
			((MeshFilter)GetComponent(typeof(MeshFilter))).mesh.Clear();
			((MeshFilter)myTrackObj.GetComponent(typeof(MeshFilter))).mesh.Clear();
			Destroy(myColliderObj.gameObject);
			Destroy(((MeshFilter)collider2.GetComponent(typeof(MeshFilter))).sharedMesh);
			Destroy(collider2);
		} else {
			Init();
		}
	}

	public virtual void Create2DArray () {
		Array data = new Array();
		// Each gap gains lineSmoothFactor rows: with sideOffset 20 and lineSmoothFactor 2 this
		// becomes 20 + 19 * 2 = 58. baseSideOffset follows the same rule.
		sideOffset += (sideOffset - 1) * lineSmoothFactor;
		baseSideOffset += (baseSideOffset - 1) * lineSmoothFactor;
		sideDownOffset = sideOffset - 15;
		hasChanged = true;
		innerArray = Smoother.SmoothArray(GUISettingss.currentTrackPoints, lineSmoothFactor);
		// Example: 100 smoothed points and sideOffset 58 give 216 rows, and track row r reads
		// innerArray[r - 58].
		arrayLength = innerArray.Length + sideOffset * 2;
		// With extensionFactor 1 and baseSideOffset 10 this is 23: columns 10 to 12 hold the track
		// and 13 to 22 the high-z slope, plus three extra columns per row.
		arrayWidth = baseSideOffset * 2 * extensionFactor + 3;
		int row = 0;
		int col = 0;
		row = 0;
		while (row < arrayLength) {
			data[row] = new Array();
			col = 0;
			while (col < (arrayWidth + 2 + 1)) {
				((Array)data[row])[col] = 0f;
				// Padding rows copy the first or last track height into every column, so the end
				// caps start level. Middle rows fill only the three track columns and leave 0
				// elsewhere for SmoothCurve to overwrite.
				if (row < sideOffset) {
					((Array)data[row])[col] = innerArray[0].y;
				} else if (row >= (arrayLength - sideOffset)) {
					((Array)data[row])[col] = innerArray[(innerArray.Length - 1)].y;
				} else if (col >= baseSideOffset && col <= (baseSideOffset + 2) && row >= sideOffset) {
					((Array)data[row])[col] = innerArray[row - sideOffset].y;
				}
				col++;
			}
			row++;
		}
		mountainData = data;
	}

	public virtual void SmoothCurve () {
		if (extensionFactor == 1) {
			SmoothSingle();
		} else {
			SmoothMore();
		}
	}

	public virtual void SmoothMore () {
		float depth = 0;
		float curve = 0;
		int row = 0;
		int col = 0;
		// First noise column: with extensionFactor 2 and baseSideOffset 10, arrayWidth is 43 and
		// columns 23 to 42 get heights around -300.
		float ridgeStart = 2 * baseSideOffset + 3;
		row = 0;
		while (row < arrayLength) {
			col = (int)ridgeStart;
			// The noise band is filled for every row first, so the high-z slope below can aim at
			// the ridge value.
			while (col < arrayWidth) {
				((Array)mountainData[row])[col] = -300 + 100 * fractal.HybridMultifractal(row * scaleX + Time.time, col * scaleY + Time.time, offset);
				col++;
			}
			row++;
		}
		row = sideDownOffset;
		while (row < (arrayLength - sideDownOffset)) {
			col = 0;
			while (col < ridgeStart) {
				if (col < baseSideOffset) {
					// Low-z slope: a parabola through the track height near column baseSideOffset
					// that drops by depth over baseSideOffset columns. At column 0 with
					// baseSideOffset 10 it covers (9.75 / 10)^2, about 95% of the way to
					// -(maxLineHeight + heightOffset).
					depth = UnityBuiltins.parseFloat(((Array)mountainData[row])[baseSideOffset].ToString()) + GUISettingss.maxLineHeight + heightOffset;
					curve = -depth / Mathf.Pow(baseSideOffset, 2);
					((Array)mountainData[row])[col] = UnityBuiltins.parseFloat(((Array)mountainData[row])[baseSideOffset].ToString()) + curve * Mathf.Pow(baseSideOffset - col - 0.25f, 2);
				} else if (col > (baseSideOffset + 2)) {
					// High-z slope from the track height toward the noise at ridgeStart. Since
					// ridgeStart - baseSideOffset - 2 equals baseSideOffset + 1, the parabola
					// would reach the full difference at ridgeStart, so it meets the band without
					// a step.
					depth = -1 * UnityBuiltins.parseFloat(((Array)mountainData[row])[baseSideOffset].ToString()) + UnityBuiltins.parseFloat(((Array)mountainData[row])[Mathf.FloorToInt(ridgeStart)].ToString());
					curve = depth / Mathf.Pow(baseSideOffset + 1, 2);
					((Array)mountainData[row])[col] = UnityBuiltins.parseFloat(((Array)mountainData[row])[baseSideOffset].ToString()) + curve * Mathf.Pow(col - baseSideOffset - 2, 2);
				}
				col++;
			}
			row++;
		}
		col = 0;
		while (col < (arrayWidth + 2 + 1)) {
			row = 0;
			// Start cap: each column falls on a parabola from its value at row sideDownOffset to
			// exactly -(maxLineHeight + heightOffset) at row 0.
			while (row < sideDownOffset) {
				depth = UnityBuiltins.parseFloat(((Array)mountainData[sideDownOffset])[col].ToString()) + GUISettingss.maxLineHeight + heightOffset;
				curve = -depth / Mathf.Pow(sideDownOffset, 2);
				((Array)mountainData[row])[col] = UnityBuiltins.parseFloat(((Array)mountainData[sideDownOffset])[col].ToString()) + curve * Mathf.Pow(sideDownOffset - row, 2);
				row++;
			}
			col++;
		}
		col = 0;
		while (col < (arrayWidth + 2 + 1)) {
			// End cap mirrors the start from row arrayLength - sideDownOffset - 1. Its last row
			// covers (sideDownOffset - 1)^2 / sideDownOffset^2 of the drop, not the full floor.
			row = arrayLength - sideDownOffset;
			while (row < arrayLength) {
				depth = UnityBuiltins.parseFloat(((Array)mountainData[arrayLength - sideDownOffset - 1])[col].ToString()) + GUISettingss.maxLineHeight + heightOffset;
				curve = -depth / Mathf.Pow(sideDownOffset, 2);
				((Array)mountainData[row])[col] = UnityBuiltins.parseFloat(((Array)mountainData[arrayLength - sideDownOffset - 1])[col].ToString()) + curve * Mathf.Pow(row - arrayLength + sideDownOffset, 2);
				row++;
			}
			col++;
		}
	}

	/// <summary>
	/// Single-width shaping: a low-z slope to a floor, a high-z slope rising to a noisy crest per
	/// row, parabolic end caps, then a raised lip in the three extra columns.
	/// </summary>
	public virtual void SmoothSingle () {
		float depth = 0;
		float curve = 0;
		int row = 0;
		int col = 0;
		float[] noise = new float[arrayLength];
		float[] smoothed = new float[arrayLength];
		row = 0;
		while (row < arrayLength) {
			// Crest rise above the track for each row. Added back to the track height, it gives
			// roughly maxLineHeight * 0.25 plus noise, independent of the track's own height; the
			// 7-row average below makes this approximate.
			noise[row] = GUISettingss.maxLineHeight * 0.25f - UnityBuiltins.parseFloat(((Array)mountainData[row])[baseSideOffset].ToString()) + 100 * fractal.HybridMultifractal(row * scaleX + Time.time, baseSideOffset * scaleX + Time.time, offset);
			row++;
		}
		float sum = 0;
		int n = 0;
		row = 0;
		while (row < arrayLength) {
			// Moving average over seven rows: row 10 averages noise[7] to noise[13]. The first and
			// last three rows stay raw because the window would leave the array.
			if (row < 3 || row >= arrayLength - 3) {
				sum = noise[row];
			} else {
				sum = 0;
				n = row - 3;
				while (n <= row + 3) {
					sum += noise[n];
					n++;
				}
				sum /= 7;
			}
			smoothed[row] = sum;
			row++;
		}
		row = sideDownOffset;
		while (row < (arrayLength - sideDownOffset)) {
			col = 0;
			while (col < arrayWidth) {
				if (col < baseSideOffset) {
					// Same low-z slope as in SmoothMore.
					depth = UnityBuiltins.parseFloat(((Array)mountainData[row])[baseSideOffset].ToString()) + GUISettingss.maxLineHeight + heightOffset;
					curve = -depth / Mathf.Pow(baseSideOffset, 2);
					((Array)mountainData[row])[col] = UnityBuiltins.parseFloat(((Array)mountainData[row])[baseSideOffset].ToString()) + curve * Mathf.Pow(baseSideOffset - col - 0.25f, 2);
				} else if (col > (baseSideOffset + 2)) {
					// At the last column, 2 * baseSideOffset + 2, the factor (col - baseSideOffset
					// - 2)^2 / baseSideOffset^2 is exactly 1, so the crest is the track height
					// plus smoothed[row].
					depth = smoothed[row];
					curve = depth / Mathf.Pow(baseSideOffset, 2);
					((Array)mountainData[row])[col] = UnityBuiltins.parseFloat(((Array)mountainData[row])[baseSideOffset].ToString()) + curve * Mathf.Pow(col - baseSideOffset - 2, 2);
				}
				col++;
			}
			row++;
		}
		col = 0;
		while (col < (arrayWidth + 2 + 1)) {
			row = 0;
			while (row < sideDownOffset) {
				// Low-z and track columns fall to the floor. High-z columns rebuild the slope on
				// the row's column baseSideOffset, which the outer column loop has already
				// lowered, plus smoothed[row].
				if (col <= (baseSideOffset + 2)) {
					depth = UnityBuiltins.parseFloat(((Array)mountainData[sideDownOffset])[col].ToString()) + GUISettingss.maxLineHeight + heightOffset;
					curve = -depth / Mathf.Pow(sideDownOffset, 2);
					((Array)mountainData[row])[col] = UnityBuiltins.parseFloat(((Array)mountainData[sideDownOffset])[col].ToString()) + curve * Mathf.Pow(sideDownOffset - row, 2);
				} else {
					depth = smoothed[row];
					curve = depth / Mathf.Pow(baseSideOffset, 2);
					((Array)mountainData[row])[col] = UnityBuiltins.parseFloat(((Array)mountainData[row])[baseSideOffset].ToString()) + curve * Mathf.Pow(col - baseSideOffset - 2, 2);
				}
				row++;
			}
			col++;
		}
		col = 0;
		while (col < (arrayWidth + 2 + 1)) {
			row = arrayLength - sideDownOffset;
			while (row < arrayLength) {
				if (col <= (baseSideOffset + 2)) {
					depth = UnityBuiltins.parseFloat(((Array)mountainData[arrayLength - sideDownOffset - 1])[col].ToString()) + GUISettingss.maxLineHeight + heightOffset;
					curve = -depth / Mathf.Pow(sideDownOffset, 2);
					((Array)mountainData[row])[col] = UnityBuiltins.parseFloat(((Array)mountainData[arrayLength - sideDownOffset - 1])[col].ToString()) + curve * Mathf.Pow(row - arrayLength + sideDownOffset, 2);
				} else {
					depth = smoothed[row];
					curve = depth / Mathf.Pow(baseSideOffset, 2);
					((Array)mountainData[row])[col] = UnityBuiltins.parseFloat(((Array)mountainData[row])[baseSideOffset].ToString()) + curve * Mathf.Pow(col - baseSideOffset - 2, 2);
				}
				row++;
			}
			col++;
		}
		// Lip: the three extra columns sit 150, 250 and 150 above the last slope column, forming a
		// ridge past its edge.
		float edgeHeight = 0;
		row = 0;
		while (row < arrayLength) {
			col = arrayWidth;
			while (col < (arrayWidth + 2 + 1)) {
				if (col == arrayWidth) {
					edgeHeight = UnityBuiltins.parseFloat(((Array)mountainData[row])[arrayWidth - 1].ToString()) + 150;
					((Array)mountainData[row])[col] = edgeHeight;
				} else if (col == (arrayWidth + 1)) {
					edgeHeight = UnityBuiltins.parseFloat(((Array)mountainData[row])[arrayWidth - 1].ToString()) + 250;
					((Array)mountainData[row])[col] = edgeHeight;
				} else if (col == (arrayWidth + 2)) {
					edgeHeight = UnityBuiltins.parseFloat(((Array)mountainData[row])[arrayWidth - 1].ToString()) + 150;
					((Array)mountainData[row])[col] = edgeHeight;
				}
				col++;
			}
			row++;
		}
	}

	/// <summary>
	/// One vertex per grid cell, two triangles per cell quad, and UVs spanning 0 to 1 on both axes.
	/// </summary>
	public virtual void GenerateMesh () {
		Mesh mesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
		myMeshVertices = new Vector3[arrayLength * (arrayWidth + 2 + 1)];
		int[] triangles = new int[(arrayLength - 1) * ((arrayWidth + 2 + 1) - 1) * 6];
		Vector2[] uvs = new Vector2[arrayLength * (arrayWidth + 2 + 1)];
		// Row spacing comes from the first two smoothed points, so at least two are needed. startX
		// steps back sideOffset rows so that row sideOffset lands on innerArray[0].x.
		float stepX = innerArray[1].x - innerArray[0].x;
		float startX = innerArray[0].x - stepX * sideOffset;
		// The z layout has three bands. Low-z columns step by lineWidth / (lineSmoothFactor + 1).
		// Track columns step by lineWidth, putting baseSideOffset at -lineWidth, the middle column
		// at 0 and baseSideOffset + 2 at +lineWidth. High-z columns step by lineWidth *
		// mountainWidthFactor.
		float startZ = -1 * mountainWidthFactor * GUISettingss.lineWidth * origBaseOffset;
		int row = 0;
		int col = 0;
		row = 0;
		while (row < arrayLength) {
			col = 0;
			while (col < (arrayWidth + 2 + 1)) {
				if (col > (baseSideOffset + 2)) {
					myMeshVertices[col * arrayLength + row] = new Vector3(startX + row * stepX, UnityBuiltins.parseFloat(((Array)mountainData[row])[col].ToString()), startZ + (col - 1) * GUISettingss.lineWidth * mountainWidthFactor);
				} else if (col < baseSideOffset) {
					myMeshVertices[col * arrayLength + row] = new Vector3(startX + row * stepX, UnityBuiltins.parseFloat(((Array)mountainData[row])[col].ToString()), startZ / mountainWidthFactor + col * GUISettingss.lineWidth * (1 / (lineSmoothFactor + 1f)));
				} else {
					myMeshVertices[col * arrayLength + row] = new Vector3(startX + row * stepX, UnityBuiltins.parseFloat(((Array)mountainData[row])[col].ToString()), (startZ / mountainWidthFactor) + (col - baseSideOffset + origBaseOffset - 1) * GUISettingss.lineWidth);
				}
				col++;
			}
			row++;
		}
		int index = 0;
		int tileRow = 0;
		int tileCol = 0;
		tileRow = 0;
		while (tileRow < (arrayLength - 1)) {
			tileCol = 0;
			while (tileCol < ((arrayWidth + 2 + 1) - 1)) {
				// Each quad at (tileCol, tileRow) splits into two triangles sharing its diagonal.
				triangles[index++] = tileCol * arrayLength + tileRow;
				triangles[index++] = (tileCol + 1) * arrayLength + tileRow;
				triangles[index++] = tileCol * arrayLength + tileRow + 1;
				triangles[index++] = (tileCol + 1) * arrayLength + tileRow;
				triangles[index++] = (tileCol + 1) * arrayLength + tileRow + 1;
				triangles[index++] = tileCol * arrayLength + tileRow + 1;
				tileCol++;
			}
			tileRow++;
		}
		// u runs along rows and v across columns, so the whole grid spans one texture tile.
		float uStep = 1f / (arrayLength - 1);
		float vStep = 1f / ((arrayWidth + 2 + 1) - 1);
		int u = 0;
		int v = 0;
		u = 0;
		while (u < arrayLength) {
			v = 0;
			while (v < (arrayWidth + 2 + 1)) {
				uvs[v * arrayLength + u] = new Vector2(u * uStep, v * vStep);
				v++;
			}
			u++;
		}
		mesh.vertices = myMeshVertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		// Relies on the MeshRenderer that Init adds.
		renderer.material = MeshMaterial;
		renderer.castShadows = false;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		mesh.Optimize();
	}

	public virtual void GenerateTrack () {
		// Trims myColliderOffset rows from each end: 216 rows with offset 5 leave 206.
		int trackLength = arrayLength - myColliderOffset * 2;
		Mesh mesh = ((MeshFilter)myTrackObj.GetComponent(typeof(MeshFilter))).mesh;
		Vector3[] vertices = new Vector3[trackLength * 3];
		int[] triangles = new int[(trackLength - 1) * 2 * 6];
		Vector2[] uvs = new Vector2[trackLength * 3];
		int row = 0;
		int col = 0;
		row = myColliderOffset;
		while (row < (arrayLength - myColliderOffset)) {
			col = baseSideOffset;
			while (col < (baseSideOffset + 3)) {
				// Copied from myMeshVertices so the strip lies exactly on the terrain; stored
				// column-major as (col - baseSideOffset) * trackLength + (row - myColliderOffset).
				vertices[(col - baseSideOffset) * trackLength + row - myColliderOffset] = myMeshVertices[col * arrayLength + row];
				col++;
			}
			row++;
		}
		int index = 0;
		int tileCol = 0;
		row = myColliderOffset;
		while (row < ((arrayLength - myColliderOffset) - 1)) {
			tileCol = baseSideOffset;
			while (tileCol < ((baseSideOffset + 3) - 1)) {
				triangles[index++] = (tileCol - baseSideOffset) * trackLength + row - myColliderOffset;
				triangles[index++] = (tileCol - baseSideOffset + 1) * trackLength + row - myColliderOffset;
				triangles[index++] = (tileCol - baseSideOffset) * trackLength + row + 1 - myColliderOffset;
				triangles[index++] = (tileCol - baseSideOffset + 1) * trackLength + row - myColliderOffset;
				triangles[index++] = (tileCol - baseSideOffset + 1) * trackLength + row + 1 - myColliderOffset;
				triangles[index++] = (tileCol - baseSideOffset) * trackLength + row + 1 - myColliderOffset;
				tileCol++;
			}
			row++;
		}
		float uStep = 1f / (trackLength - 1);
		// v is 0, 0.5 and 1 across the three track columns.
		float vStep = 0.5f;
		int u = 0;
		int v = 0;
		u = myColliderOffset;
		while (u < (arrayLength - myColliderOffset)) {
			v = baseSideOffset;
			while (v < (baseSideOffset + 3)) {
				uvs[(v - baseSideOffset) * trackLength + u - myColliderOffset] = new Vector2((u - myColliderOffset) * uStep, (v - baseSideOffset) * vStep);
				v++;
			}
			u++;
		}
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		// GenerateCollider2 reads myMeshVertices, so GenerateMesh must have run.
		GenerateCollider2();
	}

	/// <summary>
	/// Places one cubeCol box per segment between consecutive rows along column baseSideOffset, the
	/// track's low-z edge. The boxes go under a new container at the origin, parented to this
	/// object's parent. Starting one row before the trimmed strip and ending one after it, this
	/// needs myColliderOffset of at least 2 to stay inside the grid.
	/// </summary>
	public virtual void GenerateCollider () {
		Vector3 start;
		start = default(Vector3);
		Vector3 end;
		end = default(Vector3);
		Vector3 segment;
		segment = default(Vector3);
		float angle;
		angle = 0f;
		float length;
		length = 0f;
		myColliderObj = new GameObject("ColliderContainer").transform;
		myColliderObj.parent = transform.parent;
		myColliderObj.position = Vector3.zero;
		int row = myColliderOffset - 1;
		while (row < ((arrayLength - myColliderOffset) + 1)) {
			start = myMeshVertices[baseSideOffset * arrayLength + row];
			end = myMeshVertices[baseSideOffset * arrayLength + row + 1];
			segment = end - start;
			// Length is taken before z changes, so each box spans the true segment.
			length = segment.magnitude;
			// The angle uses only x and y, so this z only shifts the midpoint computed next 100
			// units toward +z.
			segment.z = 200f;
			angle = Mathf.Rad2Deg * Mathf.Atan2(segment.y, segment.x);
			segment = start + segment * 0.5f;
			intCubeCol = (GameObject)Instantiate(cubeCol, segment, Quaternion.Euler(0f, 0f, angle));
			// Drops each box 12.5 units along its own down axis after rotation.
			intCubeCol.transform.position = intCubeCol.transform.position - intCubeCol.transform.up * 12.5f;
			intCubeCol.transform.parent = myColliderObj.transform;
			Vector3 scale = intCubeCol.transform.localScale;
			// Stretching along local x to the segment length makes consecutive boxes meet at the
			// rows.
			scale.x = length;
			intCubeCol.transform.localScale = scale;
			((BoxCollider)intCubeCol.GetComponent(typeof(BoxCollider))).material = physMaterial;
			row++;
		}
	}

	/// <summary>
	/// Skirt strip under the track's low-z edge. Its bottom row comes from column 0, moved to
	/// column baseSideOffset's z; its top row is column baseSideOffset itself. Both rows share x
	/// and z, so the strip is a vertical wall.
	/// </summary>
	public virtual void GenerateCollider2 () {
		collider2 = new GameObject();
		collider2.transform.parent = transform;
		collider2.transform.localPosition = Vector3.zero;
		// DeactivateTerrain destroys this mesh along with collider2.
		Mesh mesh = new Mesh();
		Vector3[] vertices = new Vector3[arrayLength * 2];
		int[] triangles = new int[(arrayLength - 1) * 1 * 6];
		Vector2[] uvs = new Vector2[arrayLength * 2];
		int row = 0;
		int side = 0;
		row = 0;
		while (row < arrayLength) {
			side = 0;
			while (side < 2) {
				if (side == 0) {
					vertices[row] = myMeshVertices[row];
					vertices[row].z = myMeshVertices[baseSideOffset * arrayLength + row].z;
				} else {
					vertices[arrayLength + row] = myMeshVertices[baseSideOffset * arrayLength + row];
				}
				side++;
			}
			row++;
		}
		int index = 0;
		int tileRow = 0;
		int tileCol = 0;
		tileRow = 0;
		while (tileRow < (arrayLength - 1)) {
			tileCol = 0;
			while (tileCol < 1) {
				triangles[index++] = tileCol * arrayLength + tileRow;
				triangles[index++] = (tileCol + 1) * arrayLength + tileRow;
				triangles[index++] = tileCol * arrayLength + tileRow + 1;
				triangles[index++] = (tileCol + 1) * arrayLength + tileRow;
				triangles[index++] = (tileCol + 1) * arrayLength + tileRow + 1;
				triangles[index++] = tileCol * arrayLength + tileRow + 1;
				tileCol++;
			}
			tileRow++;
		}
		float uStep = 1f / (arrayLength - 1);
		float vStep = 1f;
		int u = 0;
		int v = 0;
		u = 0;
		while (u < arrayLength) {
			v = 0;
			while (v < 2) {
				uvs[v * arrayLength + u] = new Vector2(u * uStep, v * vStep);
				v++;
			}
			u++;
		}
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		((MeshFilter)collider2.AddComponent(typeof(MeshFilter))).mesh = mesh;
		MeshRenderer meshRenderer = (MeshRenderer)collider2.AddComponent(typeof(MeshRenderer));
		meshRenderer.material = MeshMaterial;
		meshRenderer.castShadows = false;
		meshRenderer.receiveShadows = false;
	}
}
