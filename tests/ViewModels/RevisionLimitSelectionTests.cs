/*
 * Checks that the revision-limit selection view-model shows the configurator's current limit as
 * both text and number. It picks up a later change to that limit only when the queued callback on
 * the UI synchronization context is run. Text outside the accepted range is refused and reported
 * as an error.
 */
using Siemens.Automation.Portal.Server.Configuration.BL;
using Siemens.Automation.Portal.Server.Configuration.UI.ViewModel;
using Xunit;

namespace Siemens.Automation.Tests.ViewModels
{
    /// <summary>
    /// The server configuration's revision-limit selection (027).
    /// </summary>
    public class RevisionLimitSelectionTests
    {
        [Fact]
        public void SelectionFollowsTheConfiguredLimitAndRefusesAValueOutOfRange()
        {
            using (var uiContext = new QueueSynchronizationContext())
            {
                var configurator = new ServerConfigurator();
                configurator.CurrentState.RevisionLimit = 100;
                var viewModel = new RevisionLimitSelectionViewModel(configurator);
                Assert.Equal("100", viewModel.SelectedText);
                Assert.Equal(100, viewModel.SelectedValue);

                // Changed outside the UI: the new limit reaches the selection through the context.
                configurator.CurrentState.RevisionLimit = 1000;
                // RunOne runs one queued callback and returns true when there was one, and the
                // selection is checked only after it.
                Assert.True(uiContext.RunOne());
                Assert.Equal("1000", viewModel.SelectedText);
                Assert.Equal(1000, viewModel.SelectedValue);
                Assert.False(viewModel.HasErrors);
                Assert.Null(viewModel[nameof(viewModel.SelectedText)]);

                // "0" is refused, so SelectedValue drops to -1 and the same message appears both
                // through the per-property indexer and through Error.
                viewModel.SelectedText = "0";
                Assert.True(viewModel.HasErrors);
                Assert.Equal(-1, viewModel.SelectedValue);
                Assert.Equal("Invalid value", viewModel[nameof(viewModel.SelectedText)]);
                Assert.Equal("Invalid value", viewModel.Error);
            }
        }
    }
}
