/*
 * Keeps the list of local interfaces a user can open links on, and keeps the audio system's
 * communication link managers in line with that list. RefreshAvailableNetworks builds the list
 * from the IPv4 addresses of active Ethernet and Wi-Fi adapters, then adds every serial port name.
 * Each entry is marked active when a matching link manager is already registered. Play and Remove
 * change the status of one entry, or of every entry when the chosen one has an undefined type, and
 * then call ApplyOption. On a background task, one after another, ApplyOption drops link managers
 * that no active entry covers and creates new ones for each active entry, reading the entries
 * listed when it was called.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Collections.Threading;
using PowersoftSDK.Network.Abstraction;
using PowersoftSDK.Network.Abstraction.Serial;
using PowersoftSDK.Network.Abstraction.Udp;
using PowersoftSDK.Network.Abstraction.Zmq;
using PowersoftSDK.Network.Extensions;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels
{
    using Caliburn.Micro;
    /// <summary>
    /// Exposes the interface list as a bindable property; the host supplies the audio system whose
    /// communication manager owns every link manager this class adds or removes.
    /// </summary>
    public class NetworkManager : PropertyChangedBase
    {
        #region Membri e costanti

        /// <summary>
        /// Play and Remove set statuses on these same entry objects, and ApplyOption acts on those
        /// statuses; a refresh clears it and then swaps in a new list.
        /// </summary>
        private List<NICDetails> m_NICDetails;
        private IAudioPluginHost m_host;
        /// <summary>
        /// Keys of the registered link managers at the last refresh, used only to decide whether a
        /// UDP entry starts as active.
        /// </summary>
        private List<string> m_LinkManagers;
        private bool m_IsActive;
        /// <summary>
        /// The last apply queued by ApplyOption; the next one starts when it ends.
        /// </summary>
        private Task m_applying = Task.FromResult(0);

        /// <summary>
        /// Local port bound by each UDP link manager, and the port suffix used when matching
        /// existing link manager keys.
        /// </summary>
        private const int DEFAULT_PORT = 8001;

        /// <summary>
        /// Remote port handed to each UDP link manager.
        /// </summary>
        private const int REMOTE_PORT = 8002;

        #endregion

        #region Proprietà

        public List<NICDetails> NetworkInterfaces
        {
            get { return m_NICDetails; }
            private set
            {
                if (m_NICDetails != value)
                {
                    m_NICDetails = value;

                    NotifyOfPropertyChange(() => NetworkInterfaces);
                }
            }
        }

        public List<string> ActiveLinkManagers
        {
            get { return m_LinkManagers; }
            private set
            {
                if (m_LinkManagers != value)
                {
                    m_LinkManagers = value;

                    NotifyOfPropertyChange(() => ActiveLinkManagers);
                }
            }
        }

        public bool IsActive
        {
            get { return m_IsActive; }
            private set
            {
                if (m_IsActive != value)
                {
                    m_IsActive = value;

                    NotifyOfPropertyChange(() => IsActive);
                }
            }
        }
        #endregion

        #region Costruttori e distruttori

        public NetworkManager(IAudioPluginHost host)
        {
            m_host = host;

            m_NICDetails = new List<NICDetails>();
        }

        #endregion

        #region Metodi pubblici

        /// <summary>
        /// Rebuilds the entries in a fixed order: NICDetails.All first, then one entry per IPv4
        /// address of each up Ethernet or Wi-Fi adapter, then one per serial port. An adapter with
        /// two IPv4 addresses yields two entries that share the adapter ID.
        /// </summary>
        public void RefreshAvailableNetworks()
        {
            // Must run first so ActiveLinkManagers holds the current keys before statuses are
            // derived below.
            RefreshActiveLinkManagers();
            m_NICDetails.Clear();

            var nicDetails = new List<NICDetails> { NICDetails.All };

            foreach (var localifNic in NetworkInterface.GetAllNetworkInterfaces()
                .Where(current => current.OperationalStatus == OperationalStatus.Up
                                  && (current.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                                      || current.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)))
            {
                foreach (var ipInformation in localifNic.GetIPProperties().UnicastAddresses
                    .Where(
                        a =>
                            a != null && a.Address != null &&
                            a.Address.AddressFamily == AddressFamily.InterNetwork))
                {
                    nicDetails.Add(new NICDetails(localifNic.Id, localifNic.Name, ipInformation.Address.ToString(),
                        ActiveLinkManagers.Contains(ipInformation.Address?.ToString() + ":" + DEFAULT_PORT.ToString())
                            ? NICState.Active
                            : NICState.Inactive, NICType.UDP));
                }
            }

            foreach (string serialPort in SerialPort.GetPortNames())
            {
                // Serial entries use the port name as ID, name and IP. One is active when a
                // SerialLinkManager is registered under exactly that name, such as COM3.
                nicDetails.Add(new NICDetails(serialPort, serialPort, serialPort,
                    m_host.AudioSystem.CommunicationManager.LinkManagers.Any(l => l.Value is SerialLinkManager && l.Key == serialPort) ? NICState.Active : NICState.Inactive,
                    NICType.Serial));
            }

            // The whole list is replaced and a change is raised for NetworkInterfaces so bound
            // views reload it.
            m_NICDetails = nicDetails;
            NotifyOfPropertyChange(() => NetworkInterfaces);
        }

        /// <summary>
        /// Copies the current link manager keys into a fresh list and publishes it through
        /// ActiveLinkManagers; it also empties the entry list, which the caller then refills.
        /// </summary>
        private void RefreshActiveLinkManagers()
        {
            m_NICDetails.Clear();

            IThreadSafeReadOnlyDictionary<string, LinkManager> linkManagers =
                m_host.AudioSystem.CommunicationManager.LinkManagers;
            var activeLinkManagers = new List<string>();

            foreach (var lm in linkManagers)
            {
                activeLinkManagers.Add(lm.Key);
            }

            ActiveLinkManagers = activeLinkManagers;
        }

        #endregion

        #region AL

        /// <summary>
        /// Marks the chosen entry active, or every entry when the chosen one has an undefined type,
        /// then reapplies links; a null selection does nothing.
        /// </summary>
        public void Play(NICDetails selectedNic)
        {
            if (selectedNic != null)
            {
                if (selectedNic.Type != NICType.undefined)
                {
                    selectedNic.Status = NICState.Active;
                }
                else
                {
                    foreach (NICDetails col in m_NICDetails)
                    {
                        col.Status = NICState.Active;
                    }
                }
                ApplyOption();
            }
        }

        /// <summary>
        /// Same as Play but marks entries inactive, and it also does nothing when the host has no
        /// audio system.
        /// </summary>
        public void Remove(NICDetails selectedNic)
        {
            if (m_host.AudioSystem != null && selectedNic != null)
            {
                if (selectedNic.Type != NICType.undefined)
                {
                    selectedNic.Status = NICState.Inactive;
                }
                else
                {
                    foreach (NICDetails col in m_NICDetails)
                    {
                        col.Status = NICState.Inactive;
                    }
                }
                ApplyOption();
            }
        }

        /// <summary>
        /// Returns as soon as the task is queued after the previous one, so links are not yet updated
        /// on return. The task first removes stale link managers and then adds managers for active
        /// entries; both passes read the statuses of the entries listed at the call as they are when
        /// the task runs, so a refresh meanwhile does not empty them.
        /// </summary>
        public void ApplyOption()
        {
            AudioSystem audioSystem = m_host.AudioSystem;
            if (audioSystem == null)
            {
                return;
            }
            var nicDetails = m_NICDetails.ToArray();
            m_applying = m_applying.ContinueWith(previous =>
            {
                // ToArray takes a snapshot, so removing managers inside the loop does not alter
                // the collection being iterated.
                foreach (LinkManager linkManager in audioSystem.CommunicationManager.LinkManagers.Values.ToArray())
                {
                    // Ethernet-type managers are matched by their local IPv4 address, and all
                    // others by UniqueId, against the IP field of the entries.
                    string address = linkManager is IEthernetLinkManager
                        ? ((IEthernetLinkManager)linkManager).LocalEndPoint.Address.ToString()
                        : linkManager.UniqueId;

                    // A manager survives only if some active entry has the same IP, so marking an
                    // entry inactive removes its manager on the next apply.
                    if (nicDetails.Any(n => n.IP == address && n.Status == NICState.Active) == false)
                    {
                        audioSystem.CommunicationManager.RemoveLinkManager(linkManager);
                    }
                }

                foreach (NICDetails col in nicDetails)
                {
                    // The undefined-type entry never gets a link of its own; it only stands for
                    // all entries in Play and Remove.
                    if (col.Type != NICType.undefined && col.Status == NICState.Active)
                    {
                        if (col.Type == NICType.UDP)
                        {
                            // Controllo adattatori di rete di tipo Ethernet/Wi-Fi.
                            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces()
                                .Where(
                                    current => current.Id == col.ID && current.OperationalStatus == OperationalStatus.Up
                                                && (current.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                                                    || current.NetworkInterfaceType ==
                                                    NetworkInterfaceType.Wireless80211)))
                            {
                                // Altra iterazione necessaria per selezionare l'informazioni IP valide che non hanno un indirizzo nullo ed appartengono alla famiglia IPv4.
                                foreach (UnicastIPAddressInformation ipInformation in nic.GetIPProperties().UnicastAddresses
                                    .Where(
                                        a =>
                                            a != null && a.Address != null &&
                                            a.Address.AddressFamily == AddressFamily.InterNetwork))
                                {
                                    // Each IPv4 address of the matching adapter gets a UDP manager
                                    // on the default local port and a ZMQ manager. Both carry the
                                    // subnet mask and the adapter's physical address.
                                    UdpLinkManager lmu = new UdpLinkManager(new IPEndPoint(ipInformation.Address, DEFAULT_PORT),
                                            REMOTE_PORT, ipInformation.IPv4Mask, nic.GetPhysicalAddress().ToString(":"));

                                    audioSystem.CommunicationManager.AddLinkManager(lmu);

                                    ZmqLinkManager lmz = new ZmqLinkManager(new IPEndPoint(ipInformation.Address, 7777), 8004,
                                            ipInformation.IPv4Mask, nic.GetPhysicalAddress().ToString(":"));

                                    m_host.AudioSystem.CommunicationManager.AddLinkManager(lmz);

                                }
                            }
                        }
                        else if (col.Type == NICType.Serial)
                        {
                            // A serial manager is created only if the port still appears among the
                            // system's port names when the task runs.
                            foreach (string serialPort in SerialPort.GetPortNames())
                            {
                                if (serialPort == col.IP && col.Type == NICType.Serial)
                                {
                                    var lm = new SerialLinkManager(serialPort);

                                    audioSystem.CommunicationManager.AddLinkManager(lm);
                                }
                            }
                        }
                    }
                }
            });
        }
        #endregion
    }
}
