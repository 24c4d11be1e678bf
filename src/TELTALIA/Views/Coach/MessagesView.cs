/*
 * Shows the coach's messages beside a parallel list of check boxes, keeps the two lists' vertical
 * scrolling in step, and reacts to view-model changes. OnInitialized looks up the controls and
 * attaches handlers to the lists' Loaded events and to the view model. Selecting a message opens a
 * details window through the content presenter. When that window asks to navigate, it is unwound,
 * the selection is cleared and the list is reloaded. The scroll viewers are resolved on the second
 * Loaded call, and the scroll-syncing handlers are attached then.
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
    public class MessagesView : NoesisUserControl, GALLANIX.MVVM.INavigationAware
    {
        //dependencies
        private readonly IWindowContentPresenter _windowContentPresenter;
        /// <summary>
        /// Factory for the details window; a new window is created from it for every non-null
        /// selection.
        /// </summary>
        private readonly IView<MessageDetailsWindow> _messageDetailsWindow;

        /// <summary>
        /// Serves as DataContext, and its events drive the connecting animation, the delete button
        /// and the details window.
        /// </summary>
        private readonly MessagesViewModel _viewModel;

        //controls from xaml
        private Noesis.Storyboard _connectingAnimation;
        private Noesis.Button _deleteButton;
        private Noesis.ListBox _messageList;
        private Noesis.ItemsControl _checkBoxList;
        private Noesis.ScrollViewer _messageScrollViewer;
        private Noesis.ScrollViewer _checkBoxListScrollViewer;

        /// <summary>
        /// Set by the first list Loaded call so the next call knows to set up scrolling.
        /// </summary>
        private bool _oneLoaded;

        public MessagesView()
        {
        }

        [ActivatorUtilitiesConstructor]
        public MessagesView(
            MessagesViewModel viewModel,
            IWindowContentPresenter windowContentPresenter,
            IView<MessageDetailsWindow> messageDetailsWindow
            )
        {
            _viewModel = viewModel;
            _windowContentPresenter = windowContentPresenter;
            _messageDetailsWindow = messageDetailsWindow;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, @"Assets/Manager/Views/Coach/MessagesView.xaml");
        }

        protected override void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;

            //Find controls + children
            _connectingAnimation = NoesisExtensions.Utilities.VisualTreeUtilityMethods.FindResourceInChildren<Storyboard>(this, "ConnectingAnimation");

            _messageList = FindName("MessageList") as Noesis.ListBox;
            _checkBoxList = FindName("CheckBoxList") as Noesis.ItemsControl;

            _deleteButton = FindName("DeleteButton") as Noesis.Button;

            // Both lists share one handler, because setupScrolling needs both scroll viewers and
            // so waits for the second call.
            _messageList.Loaded += listLoaded;
            _checkBoxList.Loaded += listLoaded;

            _viewModel.PropertyChanged += connectingToServer_PropertyChanged;
            _viewModel.DeleteCommand.CanExecuteChanged += deleteCommand_CanExecuteChanged;
            // Two separate PropertyChanged handlers, each ignoring every property but its own.
            _viewModel.PropertyChanged += selectedMessage_PropertyChanged;
        }
        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            // The incoming navigation callback and parameters are not passed on; the view model
            // receives nulls.
            _viewModel.NavigateTo(null, null);
        }
        public void RequestNavigateFrom(Action navigateFrom)
        {
            // Leaving needs no confirmation here: the callback runs at once.
            navigateFrom();


        }
        public void NavigateFrom(Action navigationEnded)
        {
            // The view model is told first, then the navigator is told that navigation has ended.
            _viewModel.NavigateFrom(null);
            navigationEnded();
        }

        //can execute delete button
        private void deleteCommand_CanExecuteChanged(object sender, System.EventArgs e)
        {
            if (_viewModel.DeleteCommand.CanExecute(null))
            {
                _deleteButton.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden rather than Collapsed keeps the button's layout space, so neighbouring
                // elements do not shift when it toggles.
                _deleteButton.Visibility = Visibility.Hidden;
            }
        }

        //attempting download
        private void connectingToServer_PropertyChanged(
            object o,
            System.ComponentModel.PropertyChangedEventArgs args)
        {

            if (!args.PropertyName.Equals(nameof(_viewModel.ConnectingToServer)))
            {
                return;
            }

            if (_viewModel.ConnectingToServer)
            {
                // Begin starts the storyboard while the view model reports a server connection in
                // progress; Pause freezes it where it is once that ends.
                _connectingAnimation.Begin();
            }
            else
            {
                _connectingAnimation.Pause();
            }
        }

        //selected message
        private void selectedMessage_PropertyChanged(
            object o,
            System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (!args.PropertyName.Equals(nameof(_viewModel.SelectedMessage)))
                return;

            // A null SelectedMessage opens nothing.
            if (_viewModel.SelectedMessage != null)
            {
                MessageDetailsWindow messageDetailsWindow = _messageDetailsWindow.Create();

                _windowContentPresenter.Open(messageDetailsWindow);
                // The window receives the selected file's id as a string. Whatever view it then
                // asks for, the callback only unwinds it: NavigateFrom, then closing the
                // presenter, clearing the list selection and reloading the messages.
                messageDetailsWindow.NavigateTo(
                    (viewNAme, args) =>
                    {
                        messageDetailsWindow.NavigateFrom(
                            () =>
                            {
                                _windowContentPresenter.Close();
                                _messageList.UnselectAll();
                                _viewModel.UpdateMessageList();

                            });
                    },
                    _viewModel.SelectedMessage.File.Id.ToString());
            }
        }

        private void listLoaded(object sender, RoutedEventArgs e)
        {
            if (_oneLoaded)
            {
                // Reached on the second Loaded call; every later call also lands here and runs
                // setup again.
                setupScrolling();
                return;
            }

            _oneLoaded = true;
        }

        private void messageScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Scrolling either list moves the other to the same vertical offset, so rows stay
            // aligned.
            _checkBoxListScrollViewer.ScrollToVerticalOffset(e.VerticalOffset);
        }

        private void checkboxListScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            _messageScrollViewer.ScrollToVerticalOffset(e.VerticalOffset);
        }

        private void setupScrolling()
        {
            //Resolve scrollviewers
            _checkBoxListScrollViewer = GALLANIX.VisualTreeUtilityMethods.GetDescendantByType(_checkBoxList, typeof(ScrollViewer)) as ScrollViewer;

            //resolve virtualizing stack panel, this list has stack panel per item
            VirtualizingStackPanel first = GALLANIX.VisualTreeUtilityMethods.GetDescendantByType(_messageList, typeof(VirtualizingStackPanel)) as VirtualizingStackPanel;

            //get parent scrollviewer of virtualizing stack panel
            _messageScrollViewer = first.ScrollOwner;

            // Subscribed here rather than in OnInitialized because the scroll viewers are only
            // looked up after the lists have loaded.
            _messageScrollViewer.ScrollChanged += messageScrollViewerScrollChanged;
            _checkBoxListScrollViewer.ScrollChanged += checkboxListScrollViewerScrollChanged;
        }
    }
}
