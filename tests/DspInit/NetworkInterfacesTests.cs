/*
 * Tests the device list's network manager control and the link managers it adds to and removes
 * from the communication manager. Playing a UDP adapter yields a UDP link keyed by its IP and port
 * 8001 and a ZMQ link keyed by port 7777, while removing it drops them; entry 0 plays or removes
 * every entry at once. The list after a refresh holds that entry, then the up IPv4 adapters, then
 * the serial ports, each Active only while linked. Links are applied on a background task, so
 * every check on them polls through WaitFor.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Network.Abstraction.Serial;
using PowersoftSDK.Network.Abstraction.Udp;
using PowersoftSDK.Network.Abstraction.Zmq;
using Xunit;

namespace ArmoniaProManager.Tests.DspInit
{
    public class NetworkInterfacesTests
    {
        [Fact]
        public void AnAdapterPlayedGetsItsUdpAndZmqLinksInPlaceOfTheOthersAndRemovedLosesThem()
        {
            using var program = new DspInitProgram();
            var network = program.RemoteEntities.NetworkManagerControl;
            var links = program.Host.AudioSystem.CommunicationManager;
            var adapter = network.NetworkInterfaces.First(n => n.Type == NICType.UDP);
            // Removing entry 0 clears every link, so each test starts from an empty communication
            // manager.
            network.Remove(network.NetworkInterfaces[0]);
            WaitFor(() => links.LinkManagers.Count == 0);
            // A loopback UDP link is added first; after the play only the adapter's two links
            // remain, so it must have been replaced.
            links.AddLinkManager(new UdpLinkManager(new IPEndPoint(IPAddress.Loopback, 8001), 8002, IPAddress.Any, string.Empty));

            network.Play(adapter);

            WaitFor(() => links.LinkManagers.Count == 2);
            Assert.IsType<UdpLinkManager>(links.LinkManagers[adapter.IP + ":8001"]);
            Assert.IsType<ZmqLinkManager>(links.LinkManagers[adapter.IP + ":7777"]);
            network.Remove(adapter);
            WaitFor(() => links.LinkManagers.Count == 0);
        }

        [Fact]
        public void TheListHoldsAllThenTheIPv4AddressesOfTheUpAdaptersThenTheSerialPortsEachActiveWhileLinked()
        {
            using var program = new DspInitProgram();
            var network = program.RemoteEntities.NetworkManagerControl;
            var links = program.Host.AudioSystem.CommunicationManager;
            // Expected addresses are computed apart from the control: up Ethernet or Wi-Fi
            // adapters, IPv4 unicast only, which leaves loopback out.
            var addresses = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && (n.NetworkInterfaceType == NetworkInterfaceType.Ethernet || n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211))
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Select(a => a.Address.ToString());
            var adapter = network.NetworkInterfaces.First(n => n.Type == NICType.UDP);
            network.Remove(network.NetworkInterfaces[0]);
            WaitFor(() => links.LinkManagers.Count == 0);
            network.Play(adapter);
            WaitFor(() => links.LinkManagers.Count == 2);
            // A serial port is linked when the machine has one, so the status check below covers
            // an Active serial entry too.
            var port = SerialPort.GetPortNames().FirstOrDefault();
            if (port != null)
                links.AddLinkManager(new SerialLinkManager(port));

            network.RefreshAvailableNetworks();

            var entries = network.NetworkInterfaces;
            Assert.Equal(NICType.undefined, entries[0].Type);
            Assert.Equal(addresses.Concat(SerialPort.GetPortNames()), entries.Skip(1).Select(n => n.IP));
            Assert.DoesNotContain(entries, n => n.IP == "127.0.0.1");
            // An entry is Active exactly when its link key exists: IP plus ":8001" for UDP, the
            // bare port name for serial.
            Assert.All(entries.Skip(1), n => Assert.Equal(links.LinkManagers.ContainsKey(n.IP + (n.Type == NICType.UDP ? ":8001" : "")) ? NICState.Active : NICState.Inactive, n.Status));
            Assert.Contains(entries, n => n.Type == NICType.UDP && n.Status == NICState.Active);
        }

        // The list is refreshed (a new list in place of the emptied one) while the played adapter's links are being applied.
        [Fact]
        public void AnAdapterPlayedJustBeforeARefreshGetsItsLinks()
        {
            using var program = new DspInitProgram();
            var network = program.RemoteEntities.NetworkManagerControl;
            var links = program.Host.AudioSystem.CommunicationManager;
            var adapter = network.NetworkInterfaces.First(n => n.Type == NICType.UDP);
            network.Remove(network.NetworkInterfaces[0]);
            WaitFor(() => links.LinkManagers.Count == 0);

            network.Play(adapter);
            // The refresh follows the play at once, racing the background task that applies the
            // adapter's links.
            network.RefreshAvailableNetworks();

            WaitFor(() => links.LinkManagers.Count == 2);
            Assert.IsType<UdpLinkManager>(links.LinkManagers[adapter.IP + ":8001"]);
        }

        [Fact]
        public void AllPlayedOrRemovedTakesEveryEntryWithIt()
        {
            using var program = new DspInitProgram();
            var network = program.RemoteEntities.NetworkManagerControl;
            var links = program.Host.AudioSystem.CommunicationManager;
            // Snapshot of every entry but the first, taken before the play so the expected count
            // is fixed.
            var entries = network.NetworkInterfaces.Skip(1).ToList();

            network.Play(network.NetworkInterfaces[0]);

            // Two links per UDP entry and one per serial entry: two adapters and one port give
            // five.
            WaitFor(() => links.LinkManagers.Count == entries.Count(n => n.Type == NICType.UDP) * 2 + entries.Count(n => n.Type == NICType.Serial));
            Assert.All(entries.Where(n => n.Type == NICType.Serial), n => Assert.IsType<SerialLinkManager>(links.LinkManagers[n.IP]));
            network.Remove(network.NetworkInterfaces[0]);
            WaitFor(() => links.LinkManagers.Count == 0);
        }

        // The links are applied on a background task.
        private static void WaitFor(Func<bool> condition)
        {
            // At most 100 checks 50 ms apart, about five seconds; the final assert fails the test
            // if the condition never held.
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }
    }
}
