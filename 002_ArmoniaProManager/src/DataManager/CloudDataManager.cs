/*
 * A singleton, created on first access, that forwards sync and security checks to the shared
 * CloudService instance. Each event accessor adds or removes handlers directly on the matching
 * CloudService event. Subscribers are therefore held by the cloud service itself, and
 * unsubscribing here detaches them there.
 */
using System;
using PowersoftSDK.WebSDK.OEM;
using PowersoftSDK.WebSDK.OEM.Enums;
using PowersoftSDK.WebSDK.OEM.Interfaces;

namespace ArmoniaProManager.DataManager;

public class CloudDataManager : ICloudDataManager, ICloudDataManagerEx, IOfflineConnectionManager
{
	private static CloudDataManager m_stance;

	private readonly CloudService m_cloud = CloudService.Istance;

	public static CloudDataManager Istance
	{
		get
		{
			return m_stance ?? (m_stance = new CloudDataManager());
		}
	}

	public event EventHandler<object> OnDesync { add => m_cloud.Desync += value; remove => m_cloud.Desync -= value; }

	public event EventHandler OnSyncStarted { add => m_cloud.SyncStarted += value; remove => m_cloud.SyncStarted -= value; }

	public event EventHandler<int> OnSyncStep { add => m_cloud.SyncStep += value; remove => m_cloud.SyncStep -= value; }

	public event EventHandler OnSyncCompleted { add => m_cloud.SyncCompleted += value; remove => m_cloud.SyncCompleted -= value; }

	public event EventHandler<bool> OnConnectionStatusChanged { add => m_cloud.ConnectionStatusChanged += value; remove => m_cloud.ConnectionStatusChanged -= value; }

	private CloudDataManager()
	{
	}

	/// <summary>
	/// Sync and both checks return exactly what CloudService returns, with no caching or error
	/// handling of their own.
	/// </summary>
	public void Sync()
	{
		m_cloud.Sync();
	}

	public bool SecurityCheck(Device device, string serial)
	{
		return m_cloud.SecurityCheck(device, serial);
	}

	public bool CanIManageSomeoneElseDsp(Device targetDsp, string discoveryInfo)
	{
		return m_cloud.CanIManageSomeoneElseDsp(targetDsp, discoveryInfo);
	}
}
