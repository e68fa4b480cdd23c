using System.Security.Cryptography;
using System.Text;

public static class Utils
{
    /// <summary>
    /// The MD5 hash of the UTF-8 text, as 32 lowercase hex digits.
    /// </summary>
    public static string Md5Sum(string text)
    {
        byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
        StringBuilder sb = new StringBuilder();
        foreach (byte b in hash)
        {
            sb.Append(b.ToString("x2"));
        }
        return sb.ToString();
    }
}
