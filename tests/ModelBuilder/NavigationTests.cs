using Xunit;

namespace ArmoniaProManager.Tests.ModelBuilder
{
    public class NavigationTests
    {
        [Fact]
        public void BackFromTheNewModelPaneShowsTheListAgain()
        {
            using (var builder = new ModelBuilderSupport())
            {
                builder.List.NewModel();

                builder.NewModel.MoveBack();

                Assert.Same(builder.List, builder.Root.ActiveItem);
                Assert.True(builder.List.IsActive);
                Assert.False(builder.NewModel.IsActive);
            }
        }

        // Home from the new model pane, and back from the list, leave the plug-in for the root pane before it in the browser;
        // coming back shows the list.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void HomeLeavesThePluginAndItsListIsShownWhenItIsOpenedAgain(bool fromNewModel)
        {
            using (var builder = new ModelBuilderSupport())
            {
                if (fromNewModel)
                {
                    builder.List.NewModel();
                    builder.NewModel.Home();
                }
                else
                    builder.List.MoveBack();

                Assert.Same(builder.Other, builder.Shell.Browser.ActiveItem);
                builder.Shell.Browser.ActivateItem(builder.Root);
                Assert.Same(builder.List, builder.Root.ActiveItem);
                Assert.True(builder.List.IsActive);
            }
        }
    }
}
