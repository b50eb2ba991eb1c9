// Stand-in for the vendor SDK namespace PowersoftSDK.ArmoniaProMan.Common.FirmwareManager (the online firmware feed), which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using PowersoftSDK.ArmoniaProMan.Common.Model;

namespace PowersoftSDK.ArmoniaProMan.Common.FirmwareManager;

// Keeps the firmware lists of the online feed by model; no feed is reached here, so the lists stay as they were given.
public class FirmwareManager
{
    private readonly Dictionary<string, List<FirmwareInfo>> m_firmwares = new();

    public static FirmwareManager Istance { get; } = new();

    public event Action<FirmwareManager, FirmwareListRetrievedEventArgs> FirmwareListRetrieved;

    public IEnumerable<FirmwareInfo> GetFirmwares(string modelId)
    {
        lock (m_firmwares)
            return m_firmwares.TryGetValue(modelId, out var list) ? list.ToList() : new List<FirmwareInfo>();
    }

    public void UpdateRemoteFirmwareByModelId(string modelId)
    {
        lock (m_firmwares)
            if (!m_firmwares.ContainsKey(modelId))
                m_firmwares[modelId] = new List<FirmwareInfo>();
        FirmwareListRetrieved?.Invoke(this, new FirmwareListRetrievedEventArgs(modelId));
    }

    public class FirmwareListRetrievedEventArgs : EventArgs
    {
        public FirmwareListRetrievedEventArgs(string model)
        {
            Model = model;
        }

        public string Model { get; }
    }
}
