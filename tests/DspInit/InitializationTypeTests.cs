/*
 * Checks that picking a device in the initialization wizard opens the selection pane of its DSP
 * family and records the device and the standard-or-custom choice in the session. It also checks
 * that TTM, Mezzo and LIS200, whose panes offer only custom models, cannot go on when no custom
 * model is based on the device. Each test builds a DspInitProgram from a list of custom models,
 * takes a device of the family from it and drives Select or Choose. The session it reads back is
 * the shared DSPInitContext.Instance, so each test leaves it to the program's disposal.
 */
using System;
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Entities;
using Xunit;

namespace ArmoniaProManager.Tests.DspInit
{
    public class InitializationTypeTests
    {
        [Theory]
        [InlineData(DspType.ADAU, true, typeof(InitializationSelection))]
        [InlineData(DspType.DSPL, false, typeof(InitializationSelection))]
        [InlineData(DspType.LOTO, true, typeof(InitializationSelectionLoto))]
        [InlineData(DspType.TTM, false, typeof(InitializationSelectionTTM))]
        [InlineData(DspType.Mezzo, false, typeof(InitializationSelectionCustomModelOnly))]
        [InlineData(DspType.LIS200, false, typeof(InitializationSelectionCustomModelOnly))]
        public void StandardOrCustomModelIsKeptInTheSessionAndTheFamilysSelectionPaneFollows(DspType type, bool powersoftModel, Type paneType)
        {
            // The custom model's data type follows the family: TTMModelData for TTM,
            // MezzoModelData for Mezzo, plain ModelData for the rest. Per the second test, without
            // a custom model based on the device the custom-only families would move back instead
            // of reaching their pane.
            var custom = type == DspType.TTM ? DspInitProgram.Model<TTMModelData>("C1", type, true)
                : type == DspType.Mezzo ? DspInitProgram.Model<MezzoModelData>("C1", type, true) : DspInitProgram.Model<ModelData>("C1", type, true);
            using var program = new DspInitProgram(custom);
            var device = program.Device(type);

            // Select is asked for the common base type because the concrete pane differs per row;
            // IsType below pins the exact one.
            var pane = program.Select<PowersoftSDK.UI.ViewModels.WizardShell.WizardShellPane>(device, powersoftModel);

            Assert.IsType(paneType, pane);
            Assert.True(pane.IsActive);
            Assert.Same(device, DSPInitContext.Instance.Session.SelectedDevice);
            Assert.Equal(powersoftModel, DSPInitContext.Instance.Session.PowersoftModel);
            // Only the ADAU and DSPL rows give an InitializationSelection; it must carry the
            // family, the choice, the very device and one module.
            if (pane is InitializationSelection selection)
                Assert.Equal((type, powersoftModel, device, 1), (selection.DspType, selection.PowersoftModels, selection.SelectedDevice, selection.NModules));
        }

        // InitializationType.OnActivate tells "Create a Custom Model to proceed" in a message box (out of reach under Mono)
        // and moves back: these families have no standard model, and their panes offer only custom models based on the device.
        [Theory]
        [InlineData(DspType.TTM)]
        [InlineData(DspType.Mezzo)]
        [InlineData(DspType.LIS200)]
        public void WithoutACustomModelBasedOnTheDeviceTheFamilyCanNotGoOnAndMovesBackToTheDevices(DspType type)
        {
            // Both custom models are based on "OTHER", not on the device, so neither qualifies;
            // one is TTMModelData and one MezzoModelData, so the typed list of each pane is
            // covered.
            using var program = new DspInitProgram(DspInitProgram.Model<TTMModelData>("C1", type, true, basedOn: "OTHER"), DspInitProgram.Model<MezzoModelData>("C2", type, true, basedOn: "OTHER"));
            program.Choose(program.Device(type));

            Assert.False(program.InitializationType.IsPowersoftModelEnabled);
            // Moving back stands in for what OnActivate does after its message box, and must land
            // on the device list.
            program.Root.MoveBack();
            Assert.Same(program.RemoteEntities, program.Root.ActiveItem);

            // Even reached directly, the pane offers an empty custom list (MoveNext is false) and
            // Next stays disabled; TTM has its own pane type, Mezzo and LIS200 share the
            // custom-model-only one.
            var pane = program.Select<PowersoftSDK.UI.ViewModels.WizardShell.WizardShellPane>(program.Device(type), false);
            if (pane is InitializationSelectionTTM ttm)
                Assert.Equal((false, false), (ttm.AvailableCustomModels.GetEnumerator().MoveNext(), ttm.CanNext));
            else
                Assert.Equal((false, false), (((InitializationSelectionCustomModelOnly)pane).AvailableCustomModels.GetEnumerator().MoveNext(), ((InitializationSelectionCustomModelOnly)pane).CanNext));
        }
    }
}
