/*
 * Offers three commands that start a new animation, picture or video by navigating to
 * "EditFileView" with a fresh Scene. NavigateTo stores the navigation callback, so the commands
 * only work after this view model has been navigated to. For an ExpiredCoach user, the animation
 * and video commands first compare the count of existing custom scenes of that type with the
 * configured limit. When the limit is reached, they open the license purchase window with a
 * translated message instead. Pictures are never limited.
 */
using System;
using System.Windows.Input;

using GALLANIX;
using GALLANIX.MVVM;
using GALLANIX.Localization;

using TELTALIA.DataAccess;
using TELTALIA.Models;

namespace TELTALIA.ViewModels.Coach
{
	public class CreateNewFileViewModel : BaseViewModel
	{
		/// <summary>
		/// Stored by NavigateTo; each call takes a view name and that view's argument array.
		/// </summary>
		Action<string, object[]> _navigateAway;

		#region Properties

		public Localizator Localizator { get; private set; }

		readonly ISceneRepository _sceneRepositroy;
		readonly Configuration _configuration;
		readonly IUserSettings _userSettings;

		#endregion

		#region Commands

		public ICommand CreateNewAnimationCommand { get; private set; }

		public ICommand CreateNewPictureCommand { get; private set; }

		public ICommand CreateNewVideoCommand { get; private set; }

		#endregion

		#region Constructor

		public CreateNewFileViewModel(Localizator localizator, ISceneRepository sceneRepositroy, Configuration configuration, IUserSettings userSettings)
		{
			Localizator = localizator;
			_sceneRepositroy = sceneRepositroy;
			_configuration = configuration;
			_userSettings = userSettings;

			CreateNewAnimationCommand = new BaseCommand(execute_CreateNewAnimation);
			CreateNewPictureCommand = new BaseCommand(execute_CreateNewPicture);
			CreateNewVideoCommand = new BaseCommand(execute_CreateNewVideo);
		}

		#endregion

		#region Navigation

		public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
		{
			_navigateAway = navigateAway;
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

		void execute_CreateNewAnimation(object o)
		{
#region LIMITATION IN NUMBER OF CREATED DRILLS
			// Worked example: with MaxNumberOfCreatedDrills of 5 and 5 custom animations already
			// saved, 5 >= 5 blocks creation, while 4 would allow a fifth. Because of &&, users
			// with any other right never trigger the count query.
			if (_userSettings.UserRight == UserRight.ExpiredCoach &&
				_sceneRepositroy.GetCustomSceneCount(SceneType.Animation) >= _configuration.CoachLimitedConfiguration.MaxNumberOfCreatedDrills)
			{
				_navigateAway("PurchuaseCoachLicenseWindow", new object[] { Localizator.GetTranslationByKey("Sales_Screen_Exceeded_Number_Of_Allowed_Drill") });
				return;
			}
#endregion
			// Unlike pictures and videos, this Scene gets no explicit Type, so it keeps whatever
			// its constructor sets.
			_navigateAway("EditFileView", new object[] { new Scene(), null, null, true });
		}

		void execute_CreateNewPicture(object o)
		{
			_navigateAway("EditFileView", new object[] { new Scene { Type = SceneType.Picture }, null, null, true });
		}

		void execute_CreateNewVideo(object o)
		{
#region LIMITATION IN NUMBER OF CREATED VIDEOS
			// This is the same check as for drills, but it counts Video scenes against
			// MaxNumberOfCreatedVideos.
			if (_userSettings.UserRight == UserRight.ExpiredCoach &&
					_sceneRepositroy.GetCustomSceneCount(SceneType.Video) >= _configuration.CoachLimitedConfiguration.MaxNumberOfCreatedVideos)
			{
				_navigateAway("PurchuaseCoachLicenseWindow", new object[] { Localizator.GetTranslationByKey("Sales_Screen_Exceeded_Number_Of_Allowed_Videos") });
				return;
			}
#endregion
			_navigateAway("EditFileView", new object[] { new Scene { Type = SceneType.Video }, null, null, true });
		}
	}
}
