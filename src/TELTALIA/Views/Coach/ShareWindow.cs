/*
 * Runs a share wizard. The user picks a recipient type (team, player or email), makes that
 * selection and writes a message, then sees a waiting dialog followed by either results or an
 * error. The current step lives in _currentState, and the handlers switch the visibility of named
 * XAML panels, buttons and three step-indicator ellipses to match it. Next and Back move between
 * steps, while PropertyChanged handlers on ShareViewModel react to WaitingResponse, ErrorMessage,
 * Attachment and selection validity. OnInitialized must run before NavigateTo, because NavigateTo
 * uses the element fields it resolves; OnUnloaded detaches the handlers and clears those fields.
 */
using TELTALIA.Models;
using TELTALIA.ViewModels.Coach;
using GALLANIX;
using GALLANIX.MVVM;
using GALLANIX.UI.UserControls;
using Noesis;
using NoesisExtensions.Utilities;
using VisualTreeUtilityMethods = NoesisExtensions.Utilities.VisualTreeUtilityMethods;
using System.Collections.Specialized;
using System.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace TELTALIA.Views.Coach
{
	public class ShareWindow : NoesisUserControl, INavigationAware
	{
		#region Types

		/// <summary>
		/// Wizard steps. _currentState holds the visible step, and _selectionState remembers which
		/// selection step came before MessageInput.
		/// </summary>
		private enum State
		{
			TypeSelection,
			TeamSelection,
			PlayerSelection,
			EmailInput,
			MessageInput,
			WaitingResponse,
			ErrorMessage,
			MessageResult
		}

		#endregion // Types

		#region Fields

		/// <summary>
		/// Step panels resolved by name from the loaded XAML; the navigation handlers make visible
		/// only the panel that matches _currentState.
		/// </summary>
		private FrameworkElement _typeSelection;
		private FrameworkElement _teamSelection;
		private FrameworkElement _playerSelection;
		private FrameworkElement _emailInput;
		private FrameworkElement _messageInput;
		private FrameworkElement _waitingResponseDialog;
		private FrameworkElement _errorMessageText;
		private FrameworkElement _messageResults;

		private Button _closeButton;
		private Button _cancelButton;
		private Button _nextButton;
		private Button _sendButton;
		private Button _okButton;
		private Button _backButton;

		private RadioButton _teamButton;
		private RadioButton _playerButton;
		private RadioButton _otherButton;

		/// <summary>
		/// Progress ellipses: the current step's stroke uses _currentStepIndicatorBrush and the
		/// other steps use _otherStepIndicatorBrush; only step 1 ever gets a fill.
		/// </summary>
		private Ellipse _stepIndicator1;
		private Ellipse _stepIndicator2;
		private Ellipse _stepIndicator3;
		private FrameworkElement _stepIndicator;
		private FrameworkElement _sentToContainer;
		private FrameworkElement _failedContainer;
		private Brush _currentStepIndicatorBrush;
		private Brush _otherStepIndicatorBrush;

		private Path _packageIconPath;
		private Path _sceneIconPath;
		private FrameworkElement _packageIconContainer;

		private TextBox _emailTextBox;

		/// <summary>
		/// Records whether TeamSelection, PlayerSelection or EmailInput was left when moving to
		/// MessageInput, so Back from MessageInput reopens that same step.
		/// </summary>
		private State _selectionState;
		private State _currentState;

		private ShareViewModel _viewModel;
		/// <summary>
		/// Set by NavigateTo; Ok, Cancel and Close invoke it to leave the view.
		/// </summary>
		private System.Action<string, object[]> _navigateAway;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Leaves _viewModel null and loads no XAML.
        /// </summary>
        public ShareWindow()
        {
        }

        /// <summary>
        /// The view model is stored before InitializeComponent, so it is already available when
        /// OnInitialized assigns DataContext.
        /// </summary>
        [ActivatorUtilitiesConstructor]
        public ShareWindow(ShareViewModel viewModel)
		{
			_viewModel = viewModel;

			InitializeComponent();
		}

		#endregion // Constructor

		#region UserControl

		/// <summary>
		/// Loads the XAML whose named elements and resources OnInitialized resolves.
		/// </summary>
		private void InitializeComponent()
		{
			GUI.LoadComponent(this, @"Assets/Manager/Views/Coach/ShareWindow.xaml");
		}

		/// <summary>
		/// Resolves brushes and named elements, then wires handlers. Each FindName result is cast
		/// with as, so a missing or differently typed element leaves its field null.
		/// </summary>
		protected override void OnInitialized(object sender, Noesis.EventArgs args)
		{
			DataContext = _viewModel;

			_currentStepIndicatorBrush = VisualTreeUtilityMethods.FindResourceInChildren<Brush>(this, "TELTALIABlue");
			_otherStepIndicatorBrush = VisualTreeUtilityMethods.FindResourceInChildren<Brush>(this, "OtherStepIndicatorBrush");
            
            _typeSelection = FindName("TypeSelection") as FrameworkElement;
			_teamSelection = FindName("TeamSelection") as FrameworkElement;
			_playerSelection = FindName("PlayerSelection") as FrameworkElement;
			_emailInput = FindName("EmailInput") as FrameworkElement;
			_waitingResponseDialog = FindName("WaitingResponseDialog") as FrameworkElement;
			_errorMessageText = FindName("ErrorMessageText") as FrameworkElement;
			_messageInput = FindName("MessageInput") as FrameworkElement;
			_messageResults = FindName("MessageResults") as FrameworkElement;

			_cancelButton = FindName("CancelButton") as Button;
			_nextButton = FindName("NextButton") as Button;
			_sendButton = FindName("SendButton") as Button;
			_okButton = FindName("OkButton") as Button;
			_backButton = FindName("BackButton") as Button;
			_closeButton = FindName("CloseButton") as Button;

			_teamButton = FindName("TeamButton") as RadioButton;
			_playerButton = FindName("PlayerButton") as RadioButton;
			_otherButton = FindName("OtherButton") as RadioButton;

			_stepIndicator1 = FindName("StepIndicator1") as Ellipse;
			_stepIndicator2 = FindName("StepIndicator2") as Ellipse;
			_stepIndicator3 = FindName("StepIndicator3") as Ellipse;
			_stepIndicator = FindName("StepIndicator") as FrameworkElement;
			_sentToContainer = FindName("SentToContainer") as FrameworkElement;
			_failedContainer = FindName("FailedContainer") as FrameworkElement;

			_packageIconPath = FindName("PackageIconPath") as Path;
			_sceneIconPath = FindName("SceneIconPath") as Path;
			_packageIconContainer = FindName("PackageIconContainer") as FrameworkElement;

			_emailTextBox = FindName("EmailTextBox") as TextBox;



            // Both states start at TypeSelection; _selectionState only matters after the first
            // move to MessageInput.
            _selectionState = State.TypeSelection;
			_currentState = State.TypeSelection;

			_nextButton.Click += nextButton_Click;
			_backButton.Click += backButton_Click;
			_sendButton.Click += sendButton_Click;
			_okButton.Click += okButton_Click;
			_cancelButton.Click += cancelButton_Click;
			_emailTextBox.KeyDown += emailTextBox_KeyDown;
			_emailTextBox.KeyUp += emailTextBox_KeyDown;

			// The chained assignment gives the first indicator the current-step brush for both
			// stroke and fill.
			_stepIndicator1.Stroke = _stepIndicator1.Fill = _currentStepIndicatorBrush;

			// A collection change re-hooks validation on every item, so edits to a team's or
			// player's properties re-evaluate whether Next is enabled.
			_viewModel.Teams.CollectionChanged += teams_PropertyChanged;
            _viewModel.Players.CollectionChanged += players_PropertyChanged;
			// Four handlers share this event. Three filter by PropertyName; propertyValidation
			// runs on every change.
			_viewModel.PropertyChanged += propertyValidation;
			_viewModel.PropertyChanged += waitingResponse_PropertyChanged;
			_viewModel.PropertyChanged += errorMessage_PropertyChanged;
			_viewModel.PropertyChanged += attachment_PropertyChanged;

			_closeButton.Click += closeButton_Click;
		}

		/// <summary>
		/// Detaches the handlers added in OnInitialized, then nulls the element fields;
		/// OnInitialized has to run again before NavigateTo or any handler can use them.
		/// </summary>
		protected override void OnUnloaded(object sender, RoutedEventArgs args)
		{
			DataContext = _viewModel;

			_nextButton.Click -= nextButton_Click;
			_backButton.Click -= backButton_Click;
			_sendButton.Click -= sendButton_Click;
			_okButton.Click -= okButton_Click;
			_cancelButton.Click -= cancelButton_Click;
			_emailTextBox.KeyDown -= emailTextBox_KeyDown;
			_emailTextBox.KeyUp -= emailTextBox_KeyDown;

			_viewModel.Teams.CollectionChanged -= teams_PropertyChanged;
			_viewModel.Players.CollectionChanged -= players_PropertyChanged;
			_viewModel.PropertyChanged -= propertyValidation;
			_viewModel.PropertyChanged -= waitingResponse_PropertyChanged;
			_viewModel.PropertyChanged -= errorMessage_PropertyChanged;
			_viewModel.PropertyChanged -= attachment_PropertyChanged;

			_closeButton.Click -= closeButton_Click;

			_currentStepIndicatorBrush = null;
			_otherStepIndicatorBrush = null;

			_typeSelection = null;
			_teamSelection = null;
			_playerSelection = null;
			_emailInput = null;
			_waitingResponseDialog = null;
			_errorMessageText = null;
			_messageInput = null;
			_messageResults = null;

			_cancelButton = null;
			_nextButton = null;
			_sendButton = null;
			_okButton = null;
			_backButton = null;
			_closeButton = null;

			_teamButton = null;
			_playerButton = null;
			_otherButton = null;

			_stepIndicator1 = null;
			_stepIndicator2 = null;
			_stepIndicator3 = null;
			_stepIndicator = null;
			_sentToContainer = null;
			_failedContainer = null;

			_packageIconPath = null;
			_sceneIconPath = null;
			_packageIconContainer = null;

			_emailTextBox = null;
		}

		/// <summary>
		/// Resets the wizard to its first step on every visit: only the type panel, Cancel and Next
		/// are visible, indicator 1 is filled, and indicators 2 and 3 are outlined.
		/// </summary>
		public void NavigateTo(System.Action<string, object[]> navigateAway, params object[] parameters)
		{
			_navigateAway = navigateAway;

			_currentState = State.TypeSelection;
			_typeSelection.Visibility = Visibility.Visible;
			_teamSelection.Visibility = Visibility.Hidden;
			_playerSelection.Visibility = Visibility.Hidden;
			_emailInput.Visibility = Visibility.Hidden;
			_messageInput.Visibility = Visibility.Hidden;
			_waitingResponseDialog.Visibility = Visibility.Hidden;
			_errorMessageText.Visibility = Visibility.Hidden;
			_messageResults.Visibility = Visibility.Hidden;

            _cancelButton.Visibility = Visibility.Visible;
            _backButton.Visibility = Visibility.Hidden;
            _nextButton.Visibility = Visibility.Visible;
            _sendButton.Visibility = Visibility.Hidden;
            _okButton.Visibility = Visibility.Hidden;
			_stepIndicator1.Stroke = _currentStepIndicatorBrush;
			_stepIndicator1.Fill = _currentStepIndicatorBrush;
			_stepIndicator2.Stroke = _otherStepIndicatorBrush;
			_stepIndicator2.Fill = null;
			_stepIndicator3.Stroke = _otherStepIndicatorBrush;
			_stepIndicator3.Fill = null;
			_stepIndicator.Visibility = Visibility.Visible;
			
			// Parameters go to the view model with a null callback; leaving is handled here
			// through _navigateAway.
			_viewModel.NavigateTo(null, parameters);
		}

		/// <summary>
		/// Empty body: navigateFrom is never invoked.
		/// </summary>
		public void RequestNavigateFrom(System.Action navigateFrom)
		{
		}

		/// <summary>
		/// Ends navigation at once, with no exit animation.
		/// </summary>
		public void NavigateFrom(System.Action navigationEnded)
		{
			navigationEnded.Invoke();
		}

		#endregion // UserControl

		#region UI interactions

		/// <summary>
		/// Advances one step. From TypeSelection it opens the panel for the checked radio button
		/// and sets CurrentSelection on the view model. From a selection step it saves that step in
		/// _selectionState and opens MessageInput, with Send replacing Next. In any other state it
		/// does nothing.
		/// </summary>
		private void nextButton_Click(object sender, RoutedEventArgs args)
		{
            // From type selection
            if (_currentState == State.TypeSelection)
			{
				_cancelButton.Visibility = Visibility.Hidden;
				_backButton.Visibility = Visibility.Visible;

                _typeSelection.Visibility = Visibility.Hidden;
                
                _stepIndicator1.Stroke = _otherStepIndicatorBrush;
                _stepIndicator1.Fill = null;
                _stepIndicator2.Stroke = _currentStepIndicatorBrush;
                
                // IsSelectionValid is read here, before CurrentSelection is assigned below; later
                // property changes update Next through testSelectionValidation.
                _nextButton.IsEnabled = _viewModel.IsSelectionValid;

                // These are three independent checks. If no radio button is checked, _currentState
                // stays TypeSelection even though the type panel has just been hidden.
                if (_teamButton.IsChecked == true)
				{
					_teamSelection.Visibility = Visibility.Visible;
					_currentState = State.TeamSelection;
					_viewModel.CurrentSelection = ShareViewModel.TypeSelection.Team;
				}

				if (_playerButton.IsChecked == true)
				{
					_playerSelection.Visibility = Visibility.Visible;
					_currentState = State.PlayerSelection;
					_viewModel.CurrentSelection = ShareViewModel.TypeSelection.Player;
                }

				if (_otherButton.IsChecked == true)
				{
					_emailInput.Visibility = Visibility.Visible;
					_currentState = State.EmailInput;
					_viewModel.CurrentSelection = ShareViewModel.TypeSelection.Other;

					// Focus is given only when the platform is neither Android nor iPhone player.
					TextBox textBox = _emailInput.GetDescendantByType(typeof(TextBox)) as TextBox;
					if (textBox != null && UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android && UnityEngine.Application.platform != UnityEngine.RuntimePlatform.IPhonePlayer)
					{
						textBox.Focus();
                    }
				}
			}

			// From team/player/email selection
			else if (_currentState == State.TeamSelection || _currentState == State.PlayerSelection || _currentState == State.EmailInput)
			{
				if (_currentState == State.TeamSelection)
				{
					_selectionState = State.TeamSelection;
					_teamSelection.Visibility = Visibility.Hidden;
				}

				if (_currentState == State.PlayerSelection)
				{
					_selectionState = State.PlayerSelection;
					_playerSelection.Visibility = Visibility.Hidden;
				}

				if (_currentState == State.EmailInput)
				{
					_selectionState = State.EmailInput;
                    _emailInput.Visibility = Visibility.Hidden;
                }

                // All three selection paths lead to the same MessageInput panel.
                _currentState = State.MessageInput;
                _messageInput.Visibility = Visibility.Visible;

				TextBox textBox = _messageInput.GetDescendantByType(typeof(TextBox)) as TextBox;
				if (textBox != null && UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android && UnityEngine.Application.platform != UnityEngine.RuntimePlatform.IPhonePlayer)
				{
					textBox.Focus();
				}

                // Send replaces Next on the final input step, and indicator 3 becomes current.
                _nextButton.Visibility = Visibility.Hidden;
                _sendButton.Visibility = Visibility.Visible;
                _stepIndicator2.Stroke = _otherStepIndicatorBrush;
                _stepIndicator2.Fill = null;
                _stepIndicator3.Stroke = _currentStepIndicatorBrush;
            }            
        }

		/// <summary>
		/// Steps back one level. From a selection step it returns to type selection; from
		/// MessageInput it reopens the step stored in _selectionState. Any other state ignores
		/// Back, and sendButton_Click also hides the button.
		/// </summary>
		private void backButton_Click(object sender, RoutedEventArgs args)
		{
            // From team/player/email selection
            if (_currentState == State.TeamSelection || _currentState == State.PlayerSelection || _currentState == State.EmailInput)
			{
                _currentState = State.TypeSelection;

                // Type selection has no validation, so Next is turned back on in case validation
                // had disabled it.
                if (!_nextButton.IsEnabled)
                {
                    _nextButton.IsEnabled = true;
                }

                _teamSelection.Visibility = Visibility.Hidden;
				_playerSelection.Visibility = Visibility.Hidden;
				_emailInput.Visibility = Visibility.Hidden;

				_backButton.Visibility = Visibility.Hidden;
				_typeSelection.Visibility = Visibility.Visible;
				_cancelButton.Visibility = Visibility.Visible;

                _stepIndicator2.Stroke = _otherStepIndicatorBrush;
                _stepIndicator1.Stroke = _currentStepIndicatorBrush;
			}

			// From message input
			else if (_currentState == State.MessageInput)
			{
                _messageInput.Visibility = Visibility.Hidden;

				if (_selectionState == State.EmailInput)
				{
                    _emailInput.Visibility = Visibility.Visible;
					_currentState = State.EmailInput;
				}

				if (_selectionState == State.TeamSelection)
				{
                    _teamSelection.Visibility = Visibility.Visible;
					_currentState = State.TeamSelection;
				}

				if (_selectionState == State.PlayerSelection)
				{
                    _playerSelection.Visibility = Visibility.Visible;
					_currentState = State.PlayerSelection;
				}

                _sendButton.Visibility = Visibility.Hidden;
				_nextButton.Visibility = Visibility.Visible;
                _stepIndicator3.Stroke = _otherStepIndicatorBrush;
                _stepIndicator2.Stroke = _currentStepIndicatorBrush;
            }
		}

		/// <summary>
		/// Enters WaitingResponse and hides the message panel, Send, Back and the step indicator.
		/// The waiting dialog and the outcome panels are shown later by
		/// waitingResponse_PropertyChanged and errorMessage_PropertyChanged.
		/// </summary>
		private void sendButton_Click(object sender, RoutedEventArgs args)
		{
			_currentState = State.WaitingResponse;
			_sendButton.Visibility = Visibility.Hidden;
			_backButton.Visibility = Visibility.Hidden;
			_stepIndicator.Visibility = Visibility.Hidden;
            _messageInput.Visibility = Visibility.Hidden;
        }

		/// <summary>
		/// Ok, Cancel and Close each leave through the stored callback with target "AnyView" and an
		/// empty parameter array; NavigateTo must have run first so that _navigateAway is set.
		/// </summary>
		private void okButton_Click(object sender, RoutedEventArgs args)
		{
			_navigateAway.Invoke("AnyView", new object[0]);
		}

		private void cancelButton_Click(object sender, RoutedEventArgs args)
		{
			_navigateAway.Invoke("AnyView", new object[0]);
		}

		private void closeButton_Click(object sender, RoutedEventArgs args)
		{
			_navigateAway.Invoke("AnyView", new object[0]);
		}

		/// <summary>
		/// Copies the text on KeyDown and KeyUp, so after KeyUp the value includes the key just
		/// pressed.
		/// </summary>
		private void emailTextBox_KeyDown(object sender, KeyEventArgs args)
		{
			_viewModel.Email = _emailTextBox.Text;
		}

		#endregion // UI interactions

		#region Property changed 

		/// <summary>
		/// Runs on any collection change and walks every item. Removing the handler before adding
		/// it keeps one subscription per item: after three additions, a team present from the start
		/// still has exactly one handler.
		/// </summary>
		private void teams_PropertyChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			foreach (var team in _viewModel.Teams)
			{
				team.PropertyChanged -= propertyValidation;
				team.PropertyChanged += propertyValidation;
			}
		}

        private void players_PropertyChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var player in _viewModel.Players)
            {
                player.PropertyChanged -= propertyValidation;
                player.PropertyChanged += propertyValidation;
            }
        }

        /// <summary>
        /// Updates the attachment icon. Null collapses the package container and clears the scene
        /// icon; a Package sets the package icon geometry; a Scene collapses the package container
        /// and picks a scene icon by type. A scene type outside the three cases keeps the previous
        /// icon.
        /// </summary>
        private void attachment_PropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			// All four handlers share the event, so each one returns early for property names it
			// does not handle.
			if (!args.PropertyName.Equals("Attachment"))
			{
				return;
			}

			if (_viewModel.Attachment is null)
			{
				_packageIconContainer.Visibility = Visibility.Collapsed;
				_sceneIconPath.Data = null;
			}
			else if (_viewModel.Attachment is Package)
			{
				_packageIconPath.Data = FindResource("PackageIcon") as Geometry;
            }
			else if (_viewModel.Attachment is Scene)
			{
				Scene scene = _viewModel.Attachment as Scene;

                _packageIconContainer.Visibility = Visibility.Collapsed;

				switch (scene.Type)
				{
					case SceneType.Animation:
						_sceneIconPath.Data = FindResource("AnimationsIcon") as Geometry;
						break;
					case SceneType.Picture:
						_sceneIconPath.Data = FindResource("PicturesIcon") as Geometry;
						break;
					case SceneType.Video:
						_sceneIconPath.Data = FindResource("VideosIcon") as Geometry;
						break;
				}
			}
		}

		/// <summary>
		/// Shows the waiting dialog when WaitingResponse becomes true. When it becomes false in the
		/// WaitingResponse state, an empty ErrorMessage leads to MessageResult and any other value
		/// leads to ErrorMessage, with Ok shown in both cases. A false value in any other state
		/// changes nothing.
		/// </summary>
		private void waitingResponse_PropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (!args.PropertyName.Equals("WaitingResponse"))
			{
				return;
			}

			if (_viewModel.WaitingResponse)
			{
				_waitingResponseDialog.Visibility = Visibility.Visible;
			}

			if (_currentState == State.WaitingResponse && !_viewModel.WaitingResponse)
			{
				if (string.IsNullOrEmpty(_viewModel.ErrorMessage))
				{
					_currentState = State.MessageResult;
					_waitingResponseDialog.Visibility = Visibility.Hidden;
					_errorMessageText.Visibility = Visibility.Hidden;
					_messageResults.Visibility = Visibility.Visible;
                    _okButton.Visibility = Visibility.Visible;

                    // Each container is shown only when its value is non-null and non-empty; for
                    // example, nothing sent and one failed address shows only the failed
                    // container.
                    if (_viewModel.SentToAdress != null && _viewModel.SentToAdress.Length > 0)
                    {
                        _sentToContainer.Visibility = Visibility.Visible;
                    }
					else
                    {
                        _sentToContainer.Visibility = Visibility.Hidden;
                    }
                    
                    if (_viewModel.FailedSendingToAdress != null && _viewModel.FailedSendingToAdress.Length > 0)
                    {
                        _failedContainer.Visibility = Visibility.Visible;
                    }
					else
                    {
                        _failedContainer.Visibility = Visibility.Hidden;
                    }
				}
				else
				{
					_currentState = State.ErrorMessage;
					_waitingResponseDialog.Visibility = Visibility.Hidden;
					_errorMessageText.Visibility = Visibility.Visible;
					_okButton.Visibility = Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// Reacts in any step. A non-empty message switches to ErrorMessage and hides the waiting
		/// and result panels, and an empty one hides only the error text. Ok is not shown here.
		/// </summary>
		private void errorMessage_PropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (!args.PropertyName.Equals("ErrorMessage"))
			{
				return;
			}

			if (string.IsNullOrEmpty(_viewModel.ErrorMessage))
			{
				_errorMessageText.Visibility = Visibility.Hidden;
			}
			else
			{
				_currentState = State.ErrorMessage;
				_waitingResponseDialog.Visibility = Visibility.Hidden;
				_messageResults.Visibility = Visibility.Hidden;
				_errorMessageText.Visibility = Visibility.Visible;
            }
		}

		/// <summary>
		/// Fires for every property change of the view model and of each hooked team or player.
		/// </summary>
		private void propertyValidation(object sender, PropertyChangedEventArgs args)
		{
			testSelectionValidation();
		}

		/// <summary>
		/// Acts only on selection steps and writes IsEnabled only when it differs from
		/// IsSelectionValid, so Next is left alone in MessageInput and later steps.
		/// </summary>
		private void testSelectionValidation()
		{
			if (_currentState == State.TeamSelection || _currentState == State.PlayerSelection || _currentState == State.EmailInput)
			{
				if (_viewModel.IsSelectionValid && !_nextButton.IsEnabled)
				{
					_nextButton.IsEnabled = true;
				}
				else if (!_viewModel.IsSelectionValid && _nextButton.IsEnabled)
				{
					_nextButton.IsEnabled = false;
				}
			}
		}

		#endregion // Property changed
	}
}
