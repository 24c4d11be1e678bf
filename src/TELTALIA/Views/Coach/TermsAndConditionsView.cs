/*
 * Shows the terms and conditions view model with no navigation logic of its own: it binds the view
 * model as DataContext and completes both navigation requests immediately.
 */
using TELTALIA.ViewModels.Shared;
using GALLANIX;
using GALLANIX.MVVM;
using GALLANIX.UI.UserControls;
using Noesis;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace TELTALIA.Views.Coach
{
	public class TermsAndConditionsView : NoesisUserControl, INavigationAware
	{
		#region Fields

		private TermsAndConditionsViewModel _viewModel;

		#endregion // Fields

		#region Constructor

		/// <summary>
		/// Leaves _viewModel null and loads no XAML.
		/// </summary>
		public TermsAndConditionsView()
        {
        }

		[ActivatorUtilitiesConstructor]
		public TermsAndConditionsView(TermsAndConditionsViewModel viewModel)
		{
			_viewModel = viewModel;

			InitializeComponent();
		}

		#endregion // Constructor

		#region UserControl

		private void InitializeComponent()
		{
			GUI.LoadComponent(this, @"Assets/Manager/Views/Coach/TermsAndConditionsView.xaml");
		}

		protected override void OnInitialized(object sender, Noesis.EventArgs args)
		{
			DataContext = _viewModel;
		}

		protected override void OnUnloaded(object sender, RoutedEventArgs args)
		{
		}

		/// <summary>
		/// The callback and parameters are ignored and not forwarded to the view model.
		/// </summary>
		public void NavigateTo(System.Action<string, object[]> navigateAway, params object[] parameters)
		{
		}

		/// <summary>
		/// Approves leaving at once by invoking the callback.
		/// </summary>
		public void RequestNavigateFrom(System.Action navigateFrom)
		{
			navigateFrom.Invoke();
		}

		public void NavigateFrom(System.Action navigationEnded)
		{
			navigationEnded.Invoke();
		}
		#endregion // UserControl
	}
}
