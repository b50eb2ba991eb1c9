// Stand-in for the vendor SDK namespace PowersoftSDK.ArmoniaProMan.Common.Helpers, which can't be had: only the members this project calls.
using System.IO;
using System.Runtime.Serialization;
using PowersoftSDK.Audio.Entities.Status;

namespace PowersoftSDK.ArmoniaProMan.Common.Helpers;

// A PAM file here holds one AudioSystemStatusEntity as data-contract XML.
public static class ArmoniaPamHelper
{
    private static readonly DataContractSerializer s_serializer = new(typeof(AudioSystemStatusEntity));

    public static bool Import(string fileName, out AudioSystemStatusEntity status)
    {
        status = null;
        try
        {
            using var stream = File.OpenRead(fileName);
            status = (AudioSystemStatusEntity)s_serializer.ReadObject(stream);
            return status != null;
        }
        catch (SerializationException)
        {
            return false;
        }
    }

    public static void Export(AudioSystemStatusEntity status, string fileName)
    {
        using var stream = File.Create(fileName);
        s_serializer.WriteObject(stream, status);
    }
}
