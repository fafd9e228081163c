using System;

/// <summary>
/// One recorded sound hit: seconds since the recording started, and pitch and volume as bytes of
/// hundredths.
/// </summary>
[Serializable]
public struct QuickSoundData
{
	public float timefr;
	public byte sPitch;
	public byte sVolume;

	public QuickSoundData(float timefr, byte sPitch, byte sVolume)
	{
		this.timefr = timefr;
		this.sPitch = sPitch;
		this.sVolume = sVolume;
	}
}
