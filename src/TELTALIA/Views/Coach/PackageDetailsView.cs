/*
 * Shows one package's details and scenes, binds the injected view model and routes its navigation
 * requests. NavigateTo shows a loading label, resets the scene tab and list, and defers the view
 * model's own navigation through MainThreadTaskScheduler. Requests for AddTeam and Share open a
 * freshly created window in the shared content presenter; all other view names go to the navigator
 * saved by NavigateTo. The view also updates the container background when the user's app
 * background changes, and shows the restore controls whenever the restore command can run.
 */
using GALLANIX;
using GALLANIX.UI.UserControls;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using NoesisExtensions;
using NoesisExtensions.Utilities;
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using Noesis;
using BestHTTP;
using TELTALIA.Models;
using TELTALIA.Services;
using TELTALIA.DataAccess;
using TELTALIA.ViewModels.Shared;
using TELTALIA.ViewModels.Coach;
using TELTALIA.ViewModels;
using Microsoft.Extensions.Configuration;
using Serilog;
using Serilog.Sinks.File;
using ICSharpCode.SharpZipLib.Zip;
using System.IO.Compression;
using Serilog.Extensions.Logging;
using Serilog.Sinks.Http;
using Serilog.Formatting.Compact;
using Microsoft.Extensions.Logging.Abstractions;
using GALLANIX.UI;

namespace TELTALIA.Views.Coach
{
    public class PackageDetailsView : Noesis.UserControl, GALLANIX.MVVM.INavigationAware
    {
        private readonly IWindowContentPresenter _windowContentPresenter;
        private readonly PackageDetailsViewModel _viewModel;
        private readonly IUserSettings _userSettings;
        private readonly IBackgroundColorRepository _backgroundColorRepository;

        /// <summary>
        /// Factories; each request creates a new window from them.
        /// </summary>
        private readonly IView<AddTeamWindow> _addTeamWindow;
        private readonly IView<ShareWindow> _shareWindow;

        //controls from xaml
        private Noesis.Button _showPreviewButton;
        private Noesis.Label _sceneLoadingLabel;
        private Noesis.RadioButton _scenesRadioButton;
        private Noesis.FrameworkElement _restoreContainer;
        private Noesis.FrameworkElement _showPreviewButtonOverlay;
        private Noesis.Grid _container;
        private Noesis.ListBox _sceneList;
        private Noesis.Label _loadingLabel;


        /// <summary>
        /// Saved by NavigateTo; navigateToView forwards unhandled names to it, so NavigateTo must
        /// run first.
        /// </summary>
        private Action<string, object[]> _navigateAway;


        public PackageDetailsView()
        {
        }

        [ActivatorUtilitiesConstructor]
        public PackageDetailsView(
            PackageDetailsViewModel viewModel,
            IWindowContentPresenter windowContentPresenter,
            IUserSettings userSettings,
            IBackgroundColorRepository backgroundColorRepository,
            IView<AddTeamWindow> addTeamWindow,
            IView<ShareWindow> shareWindow)
        {
            _viewModel = viewModel;
            _windowContentPresenter = windowContentPresenter;
            _userSettings = userSettings;
            _backgroundColorRepository = backgroundColorRepository;
            _addTeamWindow = addTeamWindow;
            _shareWindow = shareWindow;

            // The view attaches its own Initialized and Unloaded handlers, and OnUnloaded detaches
            // both.
            Initialized += new Noesis.EventHandler(OnInitialized);
            Unloaded += OnUnloaded;

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, @"Assets/Manager/Views/Coach/PackageDetailsView.xaml");
        }

        public void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;

            _restoreContainer = FindName("RestoreContainer") as FrameworkElement;
            _showPreviewButtonOverlay = FindName("ShowPreviewButtonOverlay") as FrameworkElement;
            _showPreviewButton = FindName("ShowPreviewButton") as Noesis.Button;
            _container = FindName("Container") as Noesis.Grid;
            _sceneList = FindName("SceneList") as Noesis.ListBox;
            _sceneLoadingLabel = FindName("SceneLoadingLabel") as Noesis.Label;
            _scenesRadioButton = FindName("ScenesRadioButton") as Noesis.RadioButton;
            _loadingLabel = FindName("LoadingLabel") as Noesis.Label;

            _showPreviewButton.Click += showPreviewButton_Click;
            _viewModel.RestoreSceneCommand.CanExecuteChanged += restoreSceneCommand_CanExecuteChanged;

            _userSettings.PropertyChanged += (sender, e) =>
            {
                if (!e.PropertyName.Equals(nameof(_userSettings.AppBackgroundId)))
                    return;

                // An id of 0 leaves the background as it is; any other id is looked up in the
                // repository. Example: id 3 puts that entry's R, G and B on the container as a
                // solid brush.
                if(_userSettings.AppBackgroundId != 0)
                {
                    AppBackgroundColor backgroundColor = _backgroundColorRepository.GetById(_userSettings.AppBackgroundId);
                    _container.Background = new SolidColorBrush(ColorFactory.FromRgb(backgroundColor.R, backgroundColor.G, backgroundColor.B));
                }
            };
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Initialized -= new Noesis.EventHandler(OnInitialized);
            Unloaded -= OnUnloaded;
        }


        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _navigateAway = navigateAway;

            // Made visible here and hidden only after the deferred view-model navigation finishes,
            // so it covers that work.
            _loadingLabel.Visibility = Visibility.Visible;
            _scenesRadioButton.IsChecked = true;
            _sceneList.SelectedIndex = 0;
            // Scheduled on the main thread with an argument of 10. Inside it, the selection made
            // just above is cleared before the view model navigates.
            MainThreadTaskScheduler.ScheduleTask(() =>
            {

                _sceneList.UnselectAll();

                _viewModel.NavigateTo(navigateToView, parameters);

                _loadingLabel.Visibility = Visibility.Hidden;
            }, 10);
        }
        public void RequestNavigateFrom(Action navigateFrom)
        {
            _viewModel.RequestNavigateFrom(navigateFrom);
        }
        public void NavigateFrom(Action navigationEnded)
        {
            _viewModel.NavigateFrom(navigationEnded);
        }

        private void navigateToView(string viewName, object[] args)
        {
            if (viewName.Equals("AddTeam"))
            {
                AddTeamWindow addTeamWindow = _addTeamWindow.Create();

                _windowContentPresenter.Open(addTeamWindow);
                addTeamWindow.NavigateTo(

                    (viewNAme, args) =>
                    {
                        addTeamWindow.NavigateFrom(
                            () =>
                            {
                                _windowContentPresenter.Close();

                                // These args are the ones the add-team window passes back, not
                                // those it was opened with; the lines are refreshed only when the
                                // first one is a Team.
                                if (args.Length > 0 && args[0] is Models.Team)
                                {
                                    _viewModel.RefreshLinesCommand.Execute(null);
                                }
                            });

                    },
                    args);
            }
            else if (viewName.Equals("Share"))
            {
                ShareWindow shareWindow = _shareWindow.Create();

                _windowContentPresenter.Open(shareWindow);
                shareWindow.NavigateTo(

                    (viewName, args) =>
                    {
                        // The share window is closed on any request, without a NavigateFrom call
                        // to it.
                        _windowContentPresenter.Close();
                    },
                    args);

            }
            else
            {
                // Other names are passed to the navigator saved by NavigateTo.
                _navigateAway(viewName, args);
            }
        }

        private void showPreviewButton_Click(object sender, RoutedEventArgs args)
        {
            // Shown before the deferred preview runs and collapsed after it, whether or not the
            // command could execute.
            _sceneLoadingLabel.Visibility = Visibility.Visible;

            MainThreadTaskScheduler.ScheduleTask(() =>
            {
                if (_viewModel.OpenPreviewCommand.CanExecute(null))
                    _viewModel.OpenPreviewCommand.Execute(null);

                _sceneLoadingLabel.Visibility = Visibility.Collapsed;
            }, 10);
        }

        private void restoreSceneCommand_CanExecuteChanged(object sender, System.EventArgs args)
        {
            // The restore container and the preview overlay are shown or collapsed together,
            // following CanExecute.
            if (_viewModel.RestoreSceneCommand.CanExecute(null))
            {
                _restoreContainer.Visibility = Visibility.Visible;
                _showPreviewButtonOverlay.Visibility = Visibility.Visible;
            }
            else
            {
                _restoreContainer.Visibility = Visibility.Collapsed;
                _showPreviewButtonOverlay.Visibility = Visibility.Collapsed;
            }
        }
    }
}
