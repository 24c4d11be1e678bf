/*
 * Shows EditNoteViewModel with one close button, which calls the stored navigation callback with
 * "AnyView" and null arguments. The same callback is passed to the view model. Navigating away
 * never waits: RequestNavigateFrom and NavigateFrom both call their callbacks immediately.
 */
using System;
using TELTALIA.ViewModels.Coach;
using GALLANIX.MVVM.View;
using GALLANIX.UI.UserControls;
using Microsoft.Extensions.DependencyInjection;
using Noesis;
using UserControl = Noesis.UserControl;
using RoutedEventArgs = Noesis.RoutedEventArgs;

namespace TELTALIA.Views.Coach
{
    public class EditNoteWindow : NoesisUserControl
    {
        private EditNoteViewModel _viewModel;

        private Button _closeButton;
        
        private System.Action<string, object[]> _navigationRequest;

        public EditNoteWindow()
        {
        }
        
        [ActivatorUtilitiesConstructor]
        public EditNoteWindow(EditNoteViewModel viewModel)
        {
            // Set before loading, because loading the XAML raises OnInitialized, which assigns it as
            // DataContext.
            _viewModel = viewModel;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/Manager/Views/Coach/EditNoteWindow.xaml");
        }

        protected override void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;
            
            _closeButton = FindName("CloseButton") as Button;

            _closeButton.Click += OnClose;
        }

        /// <summary>
        /// Skips unsubscribing when OnInitialized never assigned the button, so unloading does not
        /// throw in that case.
        /// </summary>
        protected override void OnUnloaded(object sender, RoutedEventArgs args)
        {
            if (_closeButton != null)
            {
                _closeButton.Click -= OnClose;
            }
        }

        /// <summary>
        /// Stores the callback that OnClose uses; a click before this call finds it null.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _navigationRequest = navigationRequest;
            _viewModel.NavigateTo(navigationRequest, parameters);
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            navigationEnded();
        }
        
        /// <summary>
        /// The receiver gets null rather than an empty array as its arguments.
        /// </summary>
        private void OnClose(object sender, RoutedEventArgs e)
        {
            _navigationRequest("AnyView", null);
        }
    }
}
