/*
 * Tracks two indicator flags for the coach corner: whether local data has changes not yet
 * synchronized, and whether new messages have arrived. NavigateTo clears the message flag, reads
 * the current sync state, subscribes to the synchronization service's change and completion
 * events, and asks the share service for messages newer than the last received file. NavigateFrom
 * removes those subscriptions. Both event handlers recompute the data flag from the service
 * instead of using their event arguments.
 */
using System;
using System.Linq;

using GALLANIX;
using GALLANIX.MVVM;
using GALLANIX.Localization;

using TELTALIA.DataAccess;
using TELTALIA.Models;
using TELTALIA.Helpers;

using SqliteExtensions.Synchronization;

namespace TELTALIA.ViewModels.Coach
{
	public class CoachCornerViewModel : BaseViewModel, INavigationAware
	{
		private IRecievedFileRepository _recievedFileRepository;
		private IShareService _shareService;
		private SynchronizationService _syncService;

		#region Properties

		private bool _hasNewMessage;
		private bool _hasDataChanges;

		public bool HasDataChanges
		{
			get { return _hasDataChanges; }
			set
			{
				_hasDataChanges = value;
				NotifyPropertyChanged(nameof(HasDataChanges));
			}
		}

		public bool HasNewMessage
		{
			get { return _hasNewMessage; }
			set
			{
				_hasNewMessage = value;
				NotifyPropertyChanged(nameof(HasNewMessage));
			}
		}

		public IUserSettings UserSettings { get; private set; }
		public Localizator Localizator { get; set; }

		#endregion

		public CoachCornerViewModel(IRecievedFileRepository recievedFileRepository, IShareService shareService,
			IUserSettings userSettings, SynchronizationService syncService, Localizator localizator)
		{
			_recievedFileRepository = recievedFileRepository;
			UserSettings = userSettings;
			_shareService = shareService;
			_syncService = syncService;
			Localizator = localizator;
		}

		#region INavigationAware implementation
		public void NavigateFrom(Action navigationEnded)
		{
			// NavigateTo adds these handlers on every visit. Without removing them here, the view
			// model would keep reacting to events after leaving, and duplicate handlers would
			// stack up.
			_syncService.NewChanges -= onDataChanges;
			_syncService.SynchronizationCompleted -= onSynchronizationCompleted;
			navigationEnded();
		}

		public void RequestNavigateFrom(Action navigateFrom)
		{ 		
		}

		public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
		{
			HasNewMessage = false;
			HasDataChanges = _syncService.HasUnsynchronizedChanges();
			_syncService.NewChanges += onDataChanges;
			_syncService.SynchronizationCompleted += onSynchronizationCompleted;

			// The callback can only set HasNewMessage to true. If the returned list is empty, the
			// flag keeps the false value set above.
			_shareService.GetRecievedMessages(UserSettings.UserId, _recievedFileRepository.GetLastRecieved().NullOrServerFileId(),
				files =>
				{
					if (files.Any())
					{
						HasNewMessage = true;
					}
				}, null);
		}
		#endregion

		#region Events handlers
		/// <summary>
		/// changesSource is ignored; asking the service again gives the overall state, not just
		/// this one change.
		/// </summary>
		private void onDataChanges(ChangesSource changesSource)
		{
			HasDataChanges = _syncService.HasUnsynchronizedChanges();
		}

		private void onSynchronizationCompleted(SynchronizationResults results)
		{
			HasDataChanges = _syncService.HasUnsynchronizedChanges();
		}
		#endregion
	}
}
