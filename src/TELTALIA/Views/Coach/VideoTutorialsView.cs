/*
 * Binds VideoTutorialsViewModel as DataContext and forwards NavigateTo to it, so navigation toward
 * other views is driven by the view model; leaving this view is approved and finished without
 * delay.
 */
using TELTALIA.ViewModels.Coach;
using GALLANIX;
using GALLANIX.MVVM;
using GALLANIX.UI.UserControls;
using Noesis;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace TELTALIA.Views.Coach
{
	public class VideoTutorialsView : NoesisUserControl, INavigationAware
	{
		#region Fields

		private VideoTutorialsViewModel _viewModel;
        private System.Action _navigationEnded;

		#endregion // Fields

		#region Constructor

		/// <summary>
		/// Leaves _viewModel null and loads no XAML.
		/// </summary>
		public VideoTutorialsView()
        {
        }

		[ActivatorUtilitiesConstructor]
		public VideoTutorialsView(VideoTutorialsViewModel viewModel)
		{
			_viewModel = viewModel;

			InitializeComponent();
		}

		#endregion // Constructor

		#region UserControl

		private void InitializeComponent()
		{
			GUI.LoadComponent(this, @"Assets/Manager/Views/Coach/VideoTutorialsView.xaml");
		}

		protected override void OnInitialized(object sender, Noesis.EventArgs args)
		{
			DataContext = _viewModel;
        }

		protected override void OnUnloaded(object sender, RoutedEventArgs args)
		{
		}

		public void NavigateTo(System.Action<string, object[]> navigateAway, params object[] parameters)
		{
			// The callback and parameters are passed through unchanged, so the view model can
			// navigate away itself.
			_viewModel.NavigateTo(navigateAway, parameters);
		}

		public void RequestNavigateFrom(System.Action navigateFrom)
		{
			// Approves leaving at once by invoking the callback.
			navigateFrom.Invoke();
		}

		/// <summary>
		/// The callback is stored and then invoked, so navigation away from this view finishes
		/// right away.
		/// </summary>
		public void NavigateFrom(System.Action navigationEnded)
		{
			_navigationEnded = navigationEnded;
			_navigationEnded?.Invoke();
        }
        #endregion // UserControl
    }
}
