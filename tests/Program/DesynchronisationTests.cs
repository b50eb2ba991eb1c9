/*
 * Checks how a started host handles desynchronisation. A desync from the cloud service opens the
 * desync window through the ShowDesyncCloudWindow service, with the realign question as its title.
 * Entities added to the audio system get the host's handler, which logs each differing value.
 * Dispose stops the remote controller thread that starting a host can leave running.
 */
using System;
using System.Collections.Generic;
using PowersoftSDK.Entities;
using PowersoftSDK.MVVM.Windows;
using PowersoftSDK.WebSDK.OEM;
using Xunit;

namespace ArmoniaProManager.Tests.Program
{
    public class DesynchronisationTests : IDisposable
    {
        public void Dispose() => ProgramSupport.StopRemoteController();

        [Fact]
        public void TheCloudDesyncOpensTheDesyncWindowOnItsItemUnderTheRealignQuestion()
        {
            var shown = new List<(object, string)>();
            // The window service is passed first, so IoC resolves ShowDesyncCloudWindow to this
            // recorder.
            ProgramSupport.StartHost(new ShowDesyncCloudWindow((item, title) => shown.Add((item, title))));
            var desynchronized = new object();

            // Desync is raised by reflection, with the service as sender and the new object as the
            // desynchronised item.
            ProgramSupport.Raise(CloudService.Istance, "Desync", CloudService.Istance, desynchronized);

            Assert.Equal(new[] { (desynchronized, "Send the values of this application to the device? Choose No to read the values from the device.") }, shown);
        }

        // The realign question itself is a WPF message box (ShowMessageBox): here, the host takes the entity's desync and logs what differs.
        [Fact]
        public void AnEntityAddedToTheAudioSystemHasItsDesyncHandledByTheHostWhichLogsEachDifference()
        {
            using var log = new ProgramSupport.Log();
            var host = ProgramSupport.StartHost();
            var entity = new RemoteableEntity { Name = "Amp 1" };

            host.AudioSystem.AddEntity(entity);
            // LogDesynchronizations is called by reflection with one entry, Gain with values 1 and
            // 2, which the log line shows as "(1 != 2)".
            ProgramSupport.Call(host, "LogDesynchronizations", entity, new[] { new DesynchronizationEntry("Gain", 1, 2) });

            Assert.Equal((host, "OnEntityDesynchronized"), (entity.DesynchronizationHandler.Target, entity.DesynchronizationHandler.Method.Name));
            Assert.Contains(log.Lines, line => line.StartsWith("Verbose Entity Amp 1 desynchronized state list:") && line.Contains("- Gain (1 != 2)"));
        }
    }
}
