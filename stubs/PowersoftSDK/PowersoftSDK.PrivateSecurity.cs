// Stand-in for the vendor SDK namespace PowersoftSDK.PrivateSecurity, which can't be had: only the members this project calls.
using System;
using System.IO;
using System.Text;

namespace PowersoftSDK.PrivateSecurity;

// The vendor's cipher and its keys can't be had: files pass through unchanged.
public static class Cypher
{
    public static bool Decrypt(string sourcePath, string destinationPath)
    {
        if (!File.Exists(sourcePath))
            return false;
        File.Copy(sourcePath, destinationPath, true);
        return true;
    }

    public static void Decrypt(Stream source, Stream destination) => source.CopyTo(destination);
}

// The vendor's key can't be had: the text is only encoded, so a reader can see it was never signed here.
public class SimplerAES
{
    public string Encrypt(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
}
