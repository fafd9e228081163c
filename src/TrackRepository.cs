using System;
using System.IO;

/// <summary>
/// The track name lists. The original and custom lists come from the ".trk" files in their
/// folders, sorted, with the names as the files have them (underscores, no extension). The online
/// lists are filled by TrackDownloader: TrackList the names, LongTrackList the "name|author|..."
/// lines in the same order.
/// </summary>
public class TrackRepository
{
	public static TrackRepository Instance = new TrackRepository();

	public string[] TrackList = new string[0];					//Online track names
	public string[] LongTrackList = new string[0];				//Online entries "name|author|..."

	public virtual string[] GetTrackList()
	{
		return GetNames(new Track().GetDirectoryPath());
	}

	public virtual string[] GetCustomTrackList()
	{
		return GetNames(new Track().GetCustomDirectoryPath());
	}

	//A missing folder gives an empty list
	private static string[] GetNames(string directory)
	{
		if (!Directory.Exists(directory))
			return new string[0];
		string[] files = Directory.GetFiles(directory, "*.trk");
		string[] names = new string[files.Length];
		for (int i = 0; i < files.Length; i++)
			names[i] = Path.GetFileNameWithoutExtension(files[i]);
		System.Array.Sort(names, StringComparer.Ordinal);
		return names;
	}
}
