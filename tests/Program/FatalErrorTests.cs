using ArmoniaProManager.Localization;
using PowersoftSDK.Globalization;
using Xunit;

namespace ArmoniaProManager.Tests.Program
{
    // Startup.Main and the Bootstrapper's handlers are WPF-bound (App, BootstrapperBase): what runs here is the title each report gets.
    // Exit codes, as the code gives them: creation 4, Run() 1, dispatcher 2, operation 5, app domain 6, drag and drop 7 (ApplicationExitCodes).
    public class FatalErrorTests
    {
        [Theory]
        [InlineData(TextKeys.ApplicationCreationError)]
        [InlineData(TextKeys.UnhandledApplicationException)]
        [InlineData(TextKeys.UnhandledDispatcherExceptionFormat)]
        [InlineData(TextKeys.UnhandledAppDomainExceptionFormat)]
        [InlineData(TextKeys.UnhandledDragDropExceptionFormat)]
        [InlineData(TextKeys.UnhandledOperationExceptionFormat)]
        public void EachFatalErrorIsReportedUnderALocalizedTitleThatNamesItsSenderWhenTheFormatAsksForIt(string key)
        {
            var title = string.Format(LocalizationManager.GetResource<string>(Helper.LocalizationSource, key), "Dispatcher 7");

            Assert.DoesNotContain(key, title);
            Assert.Equal(key.EndsWith("Format"), title.Contains("Dispatcher 7"));
        }
    }
}
