// Stand-in for the vendor SDK namespace PowersoftSDK.ArmoniaProMan.Security (SSH and SCP to the amplifier), which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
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

// A secure shell to one device: for now it keeps the shell lines and the files it is given.
public class SecureConnection
{
    public SecureConnection(FirmwareUpdateType type, string address)
    {
        Type = type;
        Address = address;
    }

    public FirmwareUpdateType Type { get; }
    public string Address { get; }
    public List<string> SentCommands { get; } = new();
    public List<KeyValuePair<string, string>> SentFiles { get; } = new();

    public event Action<SecureConnection, ScpUploadCompletedEventArgs> ScpUploadCompleted;
    public event Action<SecureConnection, ExceptionEventArgs> ScpErrorOccurred;

    public bool SendCommand(string command) => SendCommand(command, out _, out _);

    public bool SendCommand(string command, out string message, out string sshAccessReason)
    {
        lock (SentCommands)
            SentCommands.Add(command);
        message = string.Empty;
        sshAccessReason = string.Empty;
        return true;
    }

    // Copies a local file to the device; the end is told by ScpUploadCompleted or ScpErrorOccurred.
    public void SendFileAsync(string localPath, string remotePath)
    {
        Task.Run(() =>
        {
            if (!File.Exists(localPath))
            {
                ScpErrorOccurred?.Invoke(this, new ExceptionEventArgs(new FileNotFoundException("File to send not found", localPath)));
                return;
            }
            lock (SentFiles)
                SentFiles.Add(new KeyValuePair<string, string>(localPath, remotePath));
            ScpUploadCompleted?.Invoke(this, new ScpUploadCompletedEventArgs(localPath, remotePath));
        });
    }
}

public static class SecureConnectionFactory
{
    private static readonly Dictionary<string, SecureConnection> s_connections = new();

    public static SecureConnection GetSecureConnection(FirmwareUpdateType type, string address)
    {
        lock (s_connections)
        {
            if (!s_connections.TryGetValue(address, out var connection))
                s_connections[address] = connection = new SecureConnection(type, address);
            return connection;
        }
    }
}
