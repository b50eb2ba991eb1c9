/*
 * Checks that ArmoniaWorkaroundImplementations keeps a list of custom curves with a selection over
 * them, and reports a fixed Armonia system mode and brand project mode. A local ICustomCurve
 * records its disposal so that the tests can see what removal does.
 */
using ArmoniaProManager.Model;
using PowersoftSDK.Audio.Common.Equalizers.Interfaces;
using PowersoftSDK.Audio.Entities.Enums;
using Xunit;

namespace ArmoniaProManager.Tests.Program
{
    public class ArmoniaWorkaroundTests
    {
        [Fact]
        public void TheServicesStayInArmoniaAndBrandModeAndKeepTheCustomCurvesAndTheirSelection()
        {
            var services = new ArmoniaWorkaroundImplementations();
            Curve first = new Curve(), second = new Curve();

            services.AddCustomCurve(first);
            services.AddCustomCurve(second);
            // With both curves selected, SelectedCustomCurve is the first of the selection;
            // deselecting that curve makes the second the current one.
            services.SelectCustomCurveRange(new[] { first, second });
            Assert.Same(first, services.SelectedCustomCurve);
            services.DeselectCustomCurve(first);
            Assert.Same(second, services.SelectedCustomCurve);
            // Removing a curve takes it out of CustomCurves and disposes it.
            services.RemoveCustomCurve(first);

            Assert.Equal(new[] { second }, services.CustomCurves);
            Assert.True(first.Disposed);
            // TrySetSystemMode(Armonia) completes with true, and WhatIsChangingTo still reports
            // Armonia.
            Assert.Equal((SystemMode.Armonia, ProjectMode.BrandMode, true, SystemMode.Armonia), (services.SystemMode, services.ProjectMode, services.TrySetSystemMode(SystemMode.Armonia).Result, services.WhatIsChangingTo()));
        }

        [Fact]
        public void RemovingTheSelectedCustomCurveDeselectsIt()
        {
            var services = new ArmoniaWorkaroundImplementations();
            Curve curve = new Curve();
            services.AddCustomCurve(curve);
            services.SelectCustomCurve(curve);

            // Removal also drops the curve from the selection, leaving both the selected list and
            // the single selected curve empty.
            services.RemoveCustomCurve(curve);

            Assert.Empty(services.SelectedCustomCurves);
            Assert.Null(services.SelectedCustomCurve);
        }

        /// <summary>
        /// Dispose only sets a flag, which shows whether the services disposed the curve.
        /// </summary>
        class Curve : ICustomCurve
        {
            public bool Disposed;
            public void Dispose() => Disposed = true;
        }
    }
}
