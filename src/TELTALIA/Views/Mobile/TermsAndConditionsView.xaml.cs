/*
 * Backs a terms-and-conditions view that loads its XAML and then sets the injected view model as
 * DataContext. It takes part in navigation without keeping any state: NavigateTo ignores its
 * callback and parameters, and both leaving calls invoke their callback immediately.
 */
using Microsoft.Extensions.DependencyInjection;
using Noesis;
using GALLANIX.MVVM;
using GALLANIX.UI.UserControls;
using System;
using TELTALIA.ViewModels.Shared;

namespace TELTALIA.Views.Mobile
{
	public class TermsAndConditionsView : NoesisUserControl, INavigationAware
	{
		#region Private Member Variables

		private TermsAndConditionsViewModel _viewModel;

		#endregion

		#region Constructor

		public TermsAndConditionsView()
		{
		}

		[ActivatorUtilitiesConstructor]
		public TermsAndConditionsView(TermsAndConditionsViewModel viewModel)
		{
			_viewModel = viewModel;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			GUI.LoadComponent(this, $"Assets/Manager/Views/Mobile/TermsAndConditionsView.xaml");

			DataContext = _viewModel;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The view model is not told about navigation here, and the callback is not kept, so this
		/// view cannot ask to move elsewhere.
		/// </summary>
		public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
		{
		}

		public void RequestNavigateFrom(Action navigateFrom)
		{
			navigateFrom();
		}

		public void NavigateFrom(Action navigationEnded)
		{
			navigationEnded();
		}

		#endregion
	}
}
