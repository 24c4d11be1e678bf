/*
 * Hosts the shop view model. It plays ShowAnimation on arrival, waits for HideAnimation to finish
 * before completing navigation away, and turns mouse-wheel input into horizontal scrolling. The
 * storyboards and scroll viewer are resolved in OnInitialized, or in the Loaded handler when they
 * are not set; OnUnloaded detaches the wheel handler and clears them.
 */
using TELTALIA.ViewModels.Coach;
using GALLANIX;
using GALLANIX.MVVM;
using GALLANIX.UI.UserControls;
using Noesis;
using NoesisExtensions.Utilities;
using VisualTreeUtilityMethods = NoesisExtensions.Utilities.VisualTreeUtilityMethods;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace TELTALIA.Views.Coach
{
	public class ShopView : NoesisUserControl, INavigationAware
	{
        #region Fields

        private Storyboard _hideAnimation;
        private Storyboard _showAnimation;
		private ScrollViewer _scrollViewer;
		private ShopViewModel _viewModel;
        /// <summary>
        /// Held from NavigateFrom until the hide storyboard's Completed event fires.
        /// </summary>
        private System.Action _navigationEnded;

		#endregion // Fields

		#region Constructor

		public ShopView()
        {
        }

		[ActivatorUtilitiesConstructor]
		public ShopView(ShopViewModel viewModel)
		{
			_viewModel = viewModel;

			// Loaded is subscribed so the lookups can be redone after OnUnloaded has cleared them.
			Loaded += onLoaded;
			InitializeComponent();
		}

		#endregion // Constructor

		#region UserControl

		private void InitializeComponent()
		{
			GUI.LoadComponent(this, @"Assets/Manager/Views/Coach/ShopView.xaml");
		}

		protected override void OnInitialized(object sender, Noesis.EventArgs args)
		{
			DataContext = _viewModel;

            _showAnimation = VisualTreeUtilityMethods.FindResourceInChildren<Storyboard>(this, "ShowAnimation");
            _hideAnimation = VisualTreeUtilityMethods.FindResourceInChildren<Storyboard>(this, "HideAnimation");

			_scrollViewer = FindName("ScrollViewer") as ScrollViewer;

			_scrollViewer.PreviewMouseWheel += scrollViewwer_PreviewMouseWheel;
		}

		protected override void OnUnloaded(object sender, RoutedEventArgs args)
		{
			_scrollViewer.PreviewMouseWheel -= scrollViewwer_PreviewMouseWheel;

            _showAnimation = null;
            _hideAnimation = null;
			_scrollViewer = null;
		}

		public void NavigateTo(System.Action<string, object[]> navigateAway, params object[] parameters)
		{
			_viewModel.NavigateTo(navigateAway, parameters);
            _showAnimation.Begin();
        }

		public void RequestNavigateFrom(System.Action navigateFrom)
		{
			navigateFrom.Invoke();
		}

		/// <summary>
		/// Completed is subscribed on each call and removed in onAnimationCompleted, so repeated
		/// exits do not stack handlers; the navigation callback runs only once the animation ends.
		/// </summary>
		public void NavigateFrom(System.Action navigationEnded)
		{
            _navigationEnded = navigationEnded;
            _hideAnimation.Completed += onAnimationCompleted;
            _hideAnimation.Begin();
        }
        #endregion // UserControl

        #region Actions

        /// <summary>
        /// Scrolls horizontally by Delta / 4: a Delta of 120 moves the offset 30 units left, and a
        /// negative Delta moves right. Marking the event handled keeps vertical wheel scrolling
        /// from running.
        /// </summary>
        private void scrollViewwer_PreviewMouseWheel(object sender, MouseWheelEventArgs args)
        {
            _scrollViewer.ScrollToHorizontalOffset(_scrollViewer.HorizontalOffset - args.Delta / 4f);
            args.Handled = true;
        }
        private void onAnimationCompleted(object sender, Noesis.EventArgs args)
        {
            _hideAnimation.Completed -= onAnimationCompleted;
            _navigationEnded.Invoke();
        }

        /// <summary>
        /// Acts only while _scrollViewer is null, so when the view is loaded again after
        /// OnUnloaded, the lookups and the wheel handler are restored exactly once.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs args)
        {
            if (_scrollViewer != null)
                return;

            _showAnimation = VisualTreeUtilityMethods.FindResourceInChildren<Storyboard>(this, "ShowAnimation");
            _hideAnimation = VisualTreeUtilityMethods.FindResourceInChildren<Storyboard>(this, "HideAnimation");
            _scrollViewer = FindName("ScrollViewer") as ScrollViewer;
            _scrollViewer.PreviewMouseWheel += scrollViewwer_PreviewMouseWheel;
        }

        #endregion // Actions
    }
}
