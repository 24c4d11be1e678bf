/*
 * Hosts the mobile article browser. The injected view model becomes the DataContext, the XAML at a
 * fixed asset path is loaded into this control, and each navigation call is passed straight to the
 * view model.
 */
using TELTALIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Noesis;
using TELTALIA.ViewModels.Coach;
using GALLANIX.MVVM;
using System;
using GALLANIX.Localization;
using TELTALIA.Models;

namespace TELTALIA.Views.Mobile
{
	public class ArticleBrowserView : UserControl, INavigationAware
	{
		private ArticleBrowserViewModel _viewModel;

		/// <summary>
		/// This constructor loads no XAML and leaves the view model null, while the marked
		/// constructor is the one dependency injection activation picks.
		/// </summary>
		public ArticleBrowserView()
		{
		}

		[ActivatorUtilitiesConstructor]
		public ArticleBrowserView(ArticleBrowserViewModel viewModel)
		{
			_viewModel = viewModel;

			Initialized += OnInitialized;

			InitializeComponent();
		}

		private void InitializeComponent()
		{
			DataContext = _viewModel;

			GUI.LoadComponent(this, "Assets/Manager/Views/Mobile/ArticleBrowserView.xaml");
		}

		public void OnInitialized(object sender2, Noesis.EventArgs args)
		{ }

		public void NavigateTo(Action<string, object[]> requestNavigation, params object[] parameters)
        {
			_viewModel.NavigateTo(requestNavigation, parameters);
        }

		public void RequestNavigateFrom(Action requestNavigation)
        {
			_viewModel.RequestNavigateFrom(requestNavigation);
        }

		public void NavigateFrom(Action navigationEnded)
        {
			_viewModel.NavigateFrom(navigationEnded);
        }
	}
}
