/*
 * Hosts the newsletter confirmation view model: it loads its XAML, binds the injected view model
 * as DataContext once initialised, and passes navigation on to the view model. Leaving is never
 * held back.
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
    public class NewsletterConfirmationWindow : NoesisUserControl
    {
        /// <summary>
        /// Set only by the injected constructor; the parameterless one leaves it null.
        /// </summary>
        private NewsletterConfirmationViewModel _viewModel;
        
        //used for hosting in a window
        public NewsletterConfirmationWindow()
        {

        }

        [ActivatorUtilitiesConstructor]
        public NewsletterConfirmationWindow(NewsletterConfirmationViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();

        }

        private void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, @"Assets/Manager/Views/Coach/NewsletterConfirmationWindow.xaml");
        }

        protected override void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs args)
        {
        }


        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            // The callback and parameters go to the view model unchanged.
            _viewModel.NavigateTo(navigationRequest, parameters);
        }
        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }
        public void NavigateFrom(Action navigationEnded)
        {
            // Ends navigation at once without informing the view model.
            navigationEnded();
        }
    }
}
