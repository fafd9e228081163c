/// <summary>
/// Stand-in for the iOS plug-in that marks a file as not to be backed up. The game calls it only on
/// IPhonePlayer, and this build is for Android, so it has nothing to mark.
/// </summary>
public static class FileModifier
{
    public static void AddNoBackup(string path)
    {
    }
}
