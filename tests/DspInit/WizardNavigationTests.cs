/*
 * Checks how the DSP init wizard moves between panes. Choosing a device replaces the active
 * RemoteEntities pane with the InitializationType pane. Each pane's Origin and
 * GetNextMoveWizardPane link selection to DoInitialization and back to RemoteEntities. Back
 * returns home, and choosing again builds a new selection pane. Root.MoveBack then leaves the
 * plugin for the browser item before Root.
 */
using System.Linq;
using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using PowersoftSDK.Entities;
using Xunit;

namespace ArmoniaProManager.Tests.DspInit
{
    public class WizardNavigationTests
    {
        [Fact]
        public void NextBackAndHomeShowThePanesEachPaneDecides()
        {
            using var program = new DspInitProgram();
            var remoteEntities = Assert.IsType<RemoteEntities>(program.Root.ActiveItem);
            Assert.True(remoteEntities.IsActive);

            program.Choose(program.Device(DspType.ADAU));
            Assert.Same(program.InitializationType, program.Root.ActiveItem);
            Assert.False(remoteEntities.IsActive);
            var selection = program.Select<InitializationSelection>(powersoftModel: true);
            Assert.Same(program.InitializationType, selection.Origin);
            var doInitialization = Assert.IsType<DoInitialization>(selection.GetNextMoveWizardPane());
            Assert.Same(selection, doInitialization.Origin);
            Assert.Same(remoteEntities, doInitialization.GetNextMoveWizardPane());

            selection.Back();
            Assert.Same(remoteEntities, program.Root.ActiveItem);
            Assert.False(selection.IsActive);
            program.Choose(program.Device(DspType.ADAU));
            // Choosing the device again builds a new selection pane rather than reusing the one
            // that was left.
            Assert.NotSame(selection, program.Select<InitializationSelection>(powersoftModel: true));

            // MoveNext shows a pane of DoInitialization's type; only the type is compared, not the
            // instance.
            program.Root.MoveNext();
            Assert.Same(doInitialization.GetType(), program.Root.ActiveItem.GetType());
            program.Root.MoveBack();
            var browser = program.Shell.Browser;
            // The browser falls back to the root placed just before this plugin's root in its
            // Items.
            Assert.Same(browser.Items[browser.Items.IndexOf(program.Root) - 1], browser.ActiveItem);
            Assert.False(program.Root.IsActive);
        }
    }
}
