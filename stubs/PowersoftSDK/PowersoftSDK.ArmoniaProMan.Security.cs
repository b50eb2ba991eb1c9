// Stand-in for the vendor SDK namespace PowersoftSDK.ArmoniaProMan.Security (SSH and SCP to the amplifier), which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using PowersoftSDK.Network;
using Renci.SshNet.Common;

namespace PowersoftSDK.ArmoniaProMan.Security;

public class ScpUploadCompletedEventArgs : EventArgs
{
    public ScpUploadCompletedEventArgs(string sourceFilePath, string destinationFilePath)
    {
        SourceFilePath = sourceFilePath;
        DestinationFilePath = destinationFilePath;
    }

    public string SourceFilePath { get; }
    public string DestinationFilePath { get; }
}

// A secure shell to the amplifier at an address: the shell lines and files go to that amplifier, which takes or refuses them; with none there, nothing is taken.
public class SecureConnection
{
    private const int Transfer = 10; // ms an upload takes
    private readonly Amplifier m_amplifier;

    public SecureConnection(FirmwareUpdateType type, string address)
    {
        Type = type;
        Address = address;
        m_amplifier = Amplifier.At(address);
    }

    public FirmwareUpdateType Type { get; }
    public string Address { get; }

    public event Action<SecureConnection, ScpUploadCompletedEventArgs> ScpUploadCompleted;
    public event Action<SecureConnection, ExceptionEventArgs> ScpErrorOccurred;

    public bool SendCommand(string command) => SendCommand(command, out _, out _);

    public bool SendCommand(string command, out string message, out string sshAccessReason)
    {
        var done = m_amplifier != null && m_amplifier.Take(command);
        message = done ? string.Empty : "Not done";
        sshAccessReason = m_amplifier == null ? "No device answers at " + Address : string.Empty;
        return done;
    }

    // Copies a local file to the device; the end is told by ScpUploadCompleted or ScpErrorOccurred.
    public void SendFileAsync(string localPath, string remotePath)
    {
        Task.Delay(Transfer).ContinueWith(_ =>
        {
            if (m_amplifier == null || !File.Exists(localPath) || !m_amplifier.Take(new KeyValuePair<string, string>(localPath, remotePath)))
            {
                ScpErrorOccurred?.Invoke(this, new ExceptionEventArgs(new IOException(string.Format("{0} not sent to {1}:{2}", localPath, Address, remotePath))));
                return;
            }
            ScpUploadCompleted?.Invoke(this, new ScpUploadCompletedEventArgs(localPath, remotePath));
        });
    }
}

public static class SecureConnectionFactory
{
    public static SecureConnection GetSecureConnection(FirmwareUpdateType type, string address) => new(type, address);
}
