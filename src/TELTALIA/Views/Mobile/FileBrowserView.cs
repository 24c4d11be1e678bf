/*
 * Hosts the mobile file browser and switches by hand between a scene list and a scene details
 * pane. Once initialized, it looks up named elements and listens to the view model's
 * PropertyChanged. A SelectedScene change swaps which pane is visible, and a Scenes change shows
 * onboarding text only for an empty list with no search pattern. The back button unselects the
 * list, arrival is forwarded to the view model, and leave callbacks run at once.
 */
using TELTALIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Noesis;
using TELTALIA.ViewModels.Mobile;
using GALLANIX.MVVM;
using System;
using System.ComponentModel;
using System.Linq;
using GALLANIX.Localization;
using TELTALIA.Models;

namespace TELTALIA.Views.Mobile
{
	public class FileBrowserView : UserControl, INavigationAware
	{
		private readonly FileBrowserViewModel _viewModel;

		private FrameworkElement _sceneDetailsContainer;
		private FrameworkElement _listHeader;
		private FrameworkElement _detailsHeader;
		private ListBox _sceneList;
		private Button _backButton;
		private TextBlock _onBoardingText;

		public FileBrowserView()
		{
		}

		[ActivatorUtilitiesConstructor]
		public FileBrowserView(FileBrowserViewModel viewModel)
		{
			_viewModel = viewModel;

			Initialized += OnInitialized;

			InitializeComponent();
		}

		private void InitializeComponent()
		{
			DataContext = _viewModel;

			GUI.LoadComponent(this, "Assets/Manager/Views/Mobile/FileBrowserView.xaml");
		}

		public void OnInitialized(object sender2, Noesis.EventArgs args)
		{
			// A missing or differently typed element gives null here, because each lookup uses as.
			_sceneDetailsContainer = FindName("SceneDetailsContainer") as FrameworkElement;
			_listHeader = FindName("ListHeader") as FrameworkElement;
			_detailsHeader = FindName("DetailsHeader") as FrameworkElement;
			_sceneList = FindName("SceneList") as ListBox;
			_backButton = FindName("BackButton") as Button;
			_onBoardingText = FindName("OnBoardingText") as TextBlock;

			// Both handlers receive every property change and filter by property name.
			_viewModel.PropertyChanged += selectedScene_PropertyChanged;
			_viewModel.PropertyChanged += scenes_PropertyChanged;

			_backButton.Click += (object sender, RoutedEventArgs e) => 
			{
				_sceneList.UnselectAll();
			};
		}

		public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
		{
			_viewModel.NavigateTo(navigationRequest, parameters);
		}

		public void RequestNavigateFrom(Action navigateFrom)
		{
			navigateFrom();
		}

		public void NavigateFrom(Action navigationEnded)
		{
			navigationEnded?.Invoke();
		}

		private void selectedScene_PropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (!args.PropertyName.Equals("SelectedScene"))
			{
				return;
			}

			// A selected scene hides the list and its header and shows the details pane, and no
			// selection does the reverse.
			if (_viewModel.SelectedScene != null)
			{
				_listHeader.Visibility = Visibility.Collapsed;
				_sceneList.Visibility = Visibility.Collapsed;
				_detailsHeader.Visibility = Visibility.Visible;
				_sceneDetailsContainer.Visibility = Visibility.Visible;
			}
			else
			{
				_listHeader.Visibility = Visibility.Visible;
				_sceneList.Visibility = Visibility.Visible;
				_detailsHeader.Visibility = Visibility.Collapsed;
				_sceneDetailsContainer.Visibility = Visibility.Collapsed;
			}
		}

		private void scenes_PropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (!args.PropertyName.Equals("Scenes"))
			{
				return;
			}

			// Onboarding shows only when Scenes is non-null and empty and SearchPattern is empty,
			// so an empty result from a non-empty search keeps it hidden.
			if (!(_viewModel.Scenes != null && !_viewModel.Scenes.Any() && string.IsNullOrEmpty(_viewModel.SearchPattern)))
			{
				_onBoardingText.Visibility = Visibility.Collapsed;
			}
			else
			{
				_onBoardingText.Visibility = Visibility.Visible;
			}
		}
	}
}
