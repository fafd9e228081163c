using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// One track: author, preview image, landscape, traced line, obstacles and best time. A track is
/// one ".trk" UTF-8 text file, and the bytes of a download or of a bundled asset have the same
/// form, one field a line:
///   author
///   terrain index (0 to 3)
///   best time (6000 or more: no time yet)
///   preview image, PNG bytes as base64
///   track line, points "x y z" joined by ";", left to right
///   then one line per obstacle: "name|px py pz|rx ry rz|scale|dynamic" (dynamic 0 or 1)
/// Numbers use the invariant culture. Original tracks live in GetDirectoryPath(), the saved copies
/// of online tracks and the custom tracks in their own folders beside it.
/// </summary>
[Serializable]
public class Track
{
	public const int ORIGINAL_TYPE = 0;
	public const int ONLINE_TYPE = 1;
	public const int CUSTOM_TYPE = 2;
	public const float NO_TIME = 6000f;							//Same mark GameGUI uses for a track without a time

	public string trackName;									//File name with underscores and without ".trk"
	public int trackType;
	public string author = "";
	public byte[] imageData = new byte[0];						//PNG, 200x150
	public int terrainIndex;
	public Vector3[] trackLine = new Vector3[0];
	public float bestTime = NO_TIME;
	private TrackObstacle[] obstacles = new TrackObstacle[0];
	private byte[] data;										//The bytes handed to the constructor (download or bundled asset)

	public Track()
	{
	}

	public Track(string trackFileName, int trackType)
	{
		trackName = trackFileName;
		this.trackType = trackType;
	}

	//The bytes come from a download or a bundled text asset; LoadOnlineTrack reads them
	public Track(string trackFileName, byte[] data)
	{
		trackName = trackFileName;
		trackType = ONLINE_TYPE;
		this.data = data;
	}

	//Folder of the original tracks (Splash copies the bundled ones here)
	public string GetDirectoryPath()
	{
		return Application.persistentDataPath + "/Tracks";
	}

	//Folder of the local copies of the online tracks
	public string GetOnlineDirectoryPath()
	{
		return Application.persistentDataPath + "/OnlineTracks";
	}

	//Folder of the custom tracks
	public string GetCustomDirectoryPath()
	{
		return Application.persistentDataPath + "/CustomTracks";
	}

	public TrackObstacle[] GetObstaclesArray()
	{
		return obstacles;
	}

	public bool LoadTrack()
	{
		return ReadFile(GetDirectoryPath());
	}

	//Reads the bytes handed to the constructor
	public bool LoadOnlineTrack()
	{
		return data != null && Parse(data);
	}

	//Reads the saved copy of an online track
	public bool LoadOfflineTrack()
	{
		return ReadFile(GetOnlineDirectoryPath());
	}

	public bool LoadCustomTrack()
	{
		return ReadFile(GetCustomDirectoryPath());
	}

	public void SaveTrack()
	{
		WriteFile(GetDirectoryPath());
	}

	//Overwrites the local copy with this content, so after a download the old version and its best time are gone
	public void SaveOnlineTrack()
	{
		WriteFile(GetOnlineDirectoryPath());
	}

	public void SaveCustomTrack()
	{
		WriteFile(GetCustomDirectoryPath());
	}

	private bool ReadFile(string directory)
	{
		// A missing or unreadable file answers false, like a malformed one.
		try
		{
			string path = directory + "/" + trackName + ".trk";
			if (trackName == null || !File.Exists(path))
				return false;
			return Parse(File.ReadAllBytes(path));
		}
		catch (Exception)
		{
			return false;
		}
	}

	private void WriteFile(string directory)
	{
		Directory.CreateDirectory(directory);
		File.WriteAllBytes(directory + "/" + trackName + ".trk", new UTF8Encoding(false).GetBytes(ToText()));
	}

	/// <summary>
	/// Fills the fields only when the whole text is well formed, so a failed load leaves the track
	/// as it was.
	/// </summary>
	private bool Parse(byte[] bytes)
	{
		try
		{
			string text = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd();
			string[] lines = text.Split('\n');
			for (int i = 0; i < lines.Length; i++)
				lines[i] = lines[i].TrimEnd('\r');
			if (lines.Length < 5)
				return false;

			int newTerrain;
			float newTime;
			if (!int.TryParse(lines[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out newTerrain) || newTerrain < 0 || newTerrain > 3)
				return false;
			if (!float.TryParse(lines[2].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out newTime))
				return false;
			byte[] newImage = Convert.FromBase64String(lines[3].Trim());

			// The line needs both ends at least.
			string[] pointTexts = lines[4].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			if (pointTexts.Length < 2)
				return false;
			Vector3[] newLine = new Vector3[pointTexts.Length];
			float[] xyz;
			for (int i = 0; i < pointTexts.Length; i++)
			{
				if (!ParseFloats(pointTexts[i], out xyz))
					return false;
				newLine[i] = new Vector3(xyz[0], xyz[1], xyz[2]);
			}

			List<TrackObstacle> newObstacles = new List<TrackObstacle>();
			for (int i = 5; i < lines.Length; i++)
			{
				if (lines[i].Trim().Length == 0)
					continue;
				string[] fields = lines[i].Split('|');
				if (fields.Length != 5)
					return false;
				TrackObstacle obstacle = new TrackObstacle();
				obstacle.name = fields[0].Trim();
				// The name must hold a prefab index, "prefix-index" before any '*'.
				string[] nameData = obstacle.name.Split('*')[0].Split('-');
				int prefabIndex;
				if (nameData.Length < 2 || !int.TryParse(nameData[1], NumberStyles.None, CultureInfo.InvariantCulture, out prefabIndex))
					return false;
				if (!ParseFloats(fields[1], out obstacle.position) || !ParseFloats(fields[2], out obstacle.rotation))
					return false;
				if (!float.TryParse(fields[3].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out obstacle.scale))
					return false;
				if (fields[4].Trim() == "1")
					obstacle.isDynamic = true;
				else if (fields[4].Trim() == "0")
					obstacle.isDynamic = false;
				else
					return false;
				newObstacles.Add(obstacle);
			}

			author = lines[0].Trim();
			terrainIndex = newTerrain;
			bestTime = newTime;
			imageData = newImage;
			trackLine = newLine;
			obstacles = newObstacles.ToArray();
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	//Three numbers separated by spaces
	private static bool ParseFloats(string text, out float[] values)
	{
		values = new float[3];
		string[] parts = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length != 3)
			return false;
		for (int i = 0; i < 3; i++)
			if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
				return false;
		return true;
	}

	private static string Num(float value)
	{
		return value.ToString(CultureInfo.InvariantCulture);
	}

	private string ToText()
	{
		StringBuilder text = new StringBuilder();
		text.Append(author == null ? "" : author.Replace("\r", " ").Replace("\n", " ")).Append('\n');
		text.Append(terrainIndex.ToString(CultureInfo.InvariantCulture)).Append('\n');
		text.Append(Num(bestTime)).Append('\n');
		text.Append(Convert.ToBase64String(imageData == null ? new byte[0] : imageData)).Append('\n');
		for (int i = 0; i < trackLine.Length; i++)
		{
			if (i > 0)
				text.Append(';');
			text.Append(Num(trackLine[i].x)).Append(' ').Append(Num(trackLine[i].y)).Append(' ').Append(Num(trackLine[i].z));
		}
		text.Append('\n');
		foreach (TrackObstacle obstacle in obstacles)
		{
			text.Append(obstacle.name).Append('|');
			text.Append(Num(obstacle.position[0])).Append(' ').Append(Num(obstacle.position[1])).Append(' ').Append(Num(obstacle.position[2])).Append('|');
			text.Append(Num(obstacle.rotation[0])).Append(' ').Append(Num(obstacle.rotation[1])).Append(' ').Append(Num(obstacle.rotation[2])).Append('|');
			text.Append(Num(obstacle.scale)).Append('|');
			text.Append(obstacle.isDynamic ? "1" : "0").Append('\n');
		}
		return text.ToString();
	}
}
