/*
 * Exercises the GALLANIX dialogs and RelayCommand directly, with no host session: each test builds
 * a control, drives it through its buttons with PerformClick and reads the named parts of its XAML
 * through FindName. The warning and progress dialogs are checked for what they show and for how
 * closing calls back into the caller. The open-file test points TELTALIA_DATA_PATH at a temporary
 * folder and restores it afterwards. The xUnit collection on the class keeps it from running in
 * parallel with other classes that change the same variable.
 */
using System;
using System.IO;
using System.Linq;
using GALLANIX.MVVM;
using GALLANIX.UI.UserControls;
using Noesis;
using Path = System.IO.Path;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The GALLANIX dialogs, each loaded from its own XAML.
    /// </summary>
    [Collection("TELTALIA_DATA_PATH")]
    public class GallanixControlsTests
    {
        [Fact]
        public void WarningDialogShowsItsTextAndOkClosesItAndCallsBack()
        {
            var dialog = new WarningDialog();
            bool discarded = false;

            // The third argument is the callback that OK runs once the dialog collapses.
            dialog.Show("Sync failed", "No connection", () => discarded = true);

            Assert.Equal(Visibility.Visible, dialog.Visibility);
            // The dialog is expected to show the title in upper case, so "Sync failed" appears as
            // "SYNC FAILED".
            Assert.Equal("SYNC FAILED", ((TextBlock)dialog.FindName("Title")).Text);
            Assert.Equal("No connection", ((TextBlock)dialog.FindName("Text")).Text);
            Assert.True(((Button)dialog.FindName("OkButton")).PerformClick());
            Assert.Equal(Visibility.Collapsed, dialog.Visibility);
            Assert.True(discarded);
        }

        [Fact]
        public void WarningDialogThatCannotExitIgnoresOk()
        {
            var dialog = new WarningDialog();

            // Passing false instead of a callback makes a dialog that must not close on OK, so
            // PerformClick reports false and the dialog stays visible.
            dialog.Show("Updating", "Please wait", false);

            Assert.False(((Button)dialog.FindName("OkButton")).PerformClick());
            Assert.Equal(Visibility.Visible, dialog.Visibility);
        }

        [Fact]
        public void ProgressDialogCancelStopsTheWorkAndCloses()
        {
            var dialog = new ProgressDialog();
            bool aborted = false;

            // The work delegate gets a cancellation token, a progress reporter and a completion
            // callback. The test only registers a cancel handler, so the work stays open until
            // Cancel is clicked.
            dialog.Show(new ProgresPresenterOptions { Title = "Download", CanBeCanceled = true }, (token, progress, completed) =>
            {
                progress.Report("Connecting");
                // The handler receives its own completion callback and must call it. The dialog is
                // expected to collapse only after that.
                token.Register(cancelationCompleted =>
                {
                    aborted = true;
                    cancelationCompleted();
                });
            });

            // No frame is run between Show and this check, so the progress report has to reach the
            // Text block while Show is still running.
            Assert.Equal("Connecting", ((TextBlock)dialog.FindName("Text")).Text);
            Assert.True(((Button)dialog.FindName("CancelButton")).PerformClick());
            Assert.True(aborted);
            Assert.Equal(Visibility.Collapsed, dialog.Visibility);
        }

        [Fact]
        public void OpenFileDialogListsAllowedFilesAndReturnsTheChosenOne()
        {
            // The dialog is rooted at the first two folders of the data path.
            string home = Path.Combine("/tmp", "teltalia-files-" + Guid.NewGuid().ToString("N"));
            // Only the two files are created. The "data" entry checked below comes from the
            // dialog, which lists the data path's folder under its home item.
            Directory.CreateDirectory(home);
            File.WriteAllText(Path.Combine(home, "clip.mp4"), "");
            File.WriteAllText(Path.Combine(home, "notes.txt"), "");
            string previous = Environment.GetEnvironmentVariable("TELTALIA_DATA_PATH");
            // The previous value is kept so the finally block can restore it for the other tests
            // in the collection.
            Environment.SetEnvironmentVariable("TELTALIA_DATA_PATH", Path.Combine(home, "data"));
            try
            {
                var dialog = new OpenFileDialog { AllowedFileExtensions = new[] { "mp4" } };
                string opened = null;
                dialog.OpenFile = path => opened = path;
                // The tree's first item is the home folder, derived from the data path.
                var homeItem = (TreeViewItem)((TreeView)dialog.FindName("foldersItem")).Items[0];

                // Refreshed before it is shown, as the pickers do, then expanded by the user.
                dialog.Refresh();
                // Expanding the item fills its children. Refresh has to come first, as it does in
                // the pickers.
                homeItem.IsExpanded = true;
                var items = Enumerable.Range(0, homeItem.Items.Count).Select(i => (TreeViewItem)homeItem.Items[i]).ToList();
                // The folder comes before the file, and notes.txt is left out because only the
                // extension "mp4" (given without a dot) is allowed.
                Assert.Equal(new[] { "data", "clip.mp4" }, items.Select(x => ((FileDescription)x.Header).Name));

                items[1].IsSelected = true;
                Assert.True(((Button)dialog.FindName("OpenButton")).PerformClick());
                // The expected path is built with a forward slash, so the check assumes that
                // separator.
                Assert.Equal(home + "/clip.mp4", opened);
                Assert.Equal(Visibility.Collapsed, dialog.Visibility);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TELTALIA_DATA_PATH", previous);
                // The recursive delete also removes anything the dialog created under the
                // temporary home.
                Directory.Delete(home, true);
            }
        }

        [Fact]
        public void RelayCommandAsksAgainWhenItsViewModelChanges()
        {
            var item = new SelectableItem<string>("U12");
            // The third argument is the object the command watches. A change of its properties
            // makes the command raise CanExecuteChanged again.
            var command = new RelayCommand(o => { }, o => item.IsChecked, item);
            int changes = 0;
            command.CanExecuteChanged += (sender, args) => changes++;

            Assert.False(command.CanExecute(null));
            item.IsChecked = true;
            Assert.True(command.CanExecute(null));
            // Setting IsChecked once is expected to raise CanExecuteChanged exactly once.
            Assert.Equal(1, changes);
        }
    }
}
