// Stand-in for the vendor SDK namespace PowersoftSDK.FirmwareUpdate (firmware updates of the amplifier), which can't be had: only the members this project calls.
using System;
using System.IO;
using PowersoftSDK.Network;
using PowersoftSDK.PrivateSecurity;

namespace PowersoftSDK.FirmwareUpdate;

public class FirmwareUpdateCompletedEventArgs : EventArgs
{
}

public class FirmwareUpdatingErrorEventArgs : EventArgs
{
    public FirmwareUpdatingErrorEventArgs(Exception error)
    {
        Error = error;
    }

    public Exception Error { get; }
}

public interface IFirmwareUpdateHandler : IDisposable
{
    event EventHandler<FirmwareUpdateCompletedEventArgs> Completed;
    event EventHandler<FirmwareUpdatingErrorEventArgs> Error;
    void Start(string firmwarePath);
    void Finalize(int step);
}

public interface IFirmwareUpdatableModel
{
    string FirmwareModelIdentifier { get; }
    FirmwareUpdateType FirmwareUpdateType { get; }
    bool IsFirmwareFileEncrypt { get; }
    IFirmwareUpdateHandler CreateUpdateHandler(RemoteEntity entity);
}

public static class FirmwareUpdateHelper
{
    // Gives the path of the firmware ready to send: the file itself, or its decrypted copy in a temporary file.
    public static bool DecryptFirmware(string firmwarePath, string modelIdentifier, FirmwareUpdateType type, bool isEncrypted, out string decryptedPath)
    {
        decryptedPath = null;
        if (!File.Exists(firmwarePath))
            return false;
        if (!isEncrypted)
        {
            decryptedPath = firmwarePath;
            return true;
        }
        decryptedPath = Path.GetTempFileName();
        return Cypher.Decrypt(firmwarePath, decryptedPath);
    }
}
