using System.Security.Cryptography;
using System.Text;

/// <summary>
/// MD5 digest used to sign the requests to the game's servers.
/// </summary>
public static class Md5
{
    /// <summary>Lower-case hex MD5 of the UTF-8 bytes of the string.</summary>
    public static string Md5Sum(string text)
    {
        byte[] hashBytes = MD5.HashData(Encoding.UTF8.GetBytes(text));
        StringBuilder hashString = new StringBuilder();
        foreach (byte b in hashBytes)
            hashString.Append(b.ToString("x2"));
        return hashString.ToString();
    }
}
