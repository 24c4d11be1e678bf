/*
 * Runs the creator control as an editor or player for a scene or video while the main Noesis panel
 * is hidden. A busy flag lets only one session open at a time. On exit from an editable file it
 * captures the model and a JPEG thumbnail, then hands both to the stored callback. Settings
 * changes are handled differently: a language change is deferred until the next open, while sport
 * mode and ice-logo changes are applied at once. Sponsors are reloaded per organisation and
 * skipped when the organisation is unchanged.
 */
using GALLANIX.Localization;
using TELTALIA.DataAccess;
using System;
using System.IO;
using UnityEngine;

namespace TELTALIA
{
    public class CreatorPresenter : ICreatorPresenter
    {
        private readonly NoesisView _mainPanel;
        private readonly CreatorControl _creatorControl;
        private readonly IUserSettings _userSettings;
        private readonly Localizator _localizator;
        private readonly IHCVApplication _application;
        private readonly SynchronizedUserSettings _synchronizedUserSettings;
        private readonly Sponsors _sponsors;

        /// <summary>
        /// Holds the model between exitEditorDelegate and the asynchronous thumbnail callback
        /// onCaptureScene.
        /// </summary>
        private Spielfeld_DataModel _tmpModel;
        /// <summary>
        /// Only Edit and EditVideo set this. The player paths leave any earlier callback in place
        /// and never call it.
        /// </summary>
        private Action<Spielfeld_DataModel, Byte[], AudioClip> _onExitCreator;
        private AudioClip _audioComment;
        /// <summary>
        /// Set by prepareForCreator and cleared only by exitCreator.
        /// </summary>
        private bool _creatorInUse;
        private bool _languageInvalidated;
        /// <summary>
        /// The organisation whose sponsors were last applied. prepareSponsors compares against it.
        /// </summary>
        private int? lastSelectedOrganisationId;

        public CreatorPresenter(NoesisView mainPanel, CreatorControl creatorControl, IUserSettings userSettings, Localizator localizator, IHCVApplication application, SynchronizedUserSettings clubIconRepository, Sponsors sponsors)
        {
            _mainPanel = mainPanel;
            _creatorControl = creatorControl;
            _userSettings = userSettings;
            _localizator = localizator;
            _application = application;
            _synchronizedUserSettings = clubIconRepository;
            _sponsors = sponsors;

            _creatorControl.SetActivateForSport(ConvertSportMode(userSettings.SportMode));
            setupLogoOnice();

            _userSettings.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(_userSettings.SelectedLanguageTag))
                {
                    _languageInvalidated = true;
                }
                if (e.PropertyName == nameof(_userSettings.SportMode))
                {
                    _creatorControl.SetActivateForSport(ConvertSportMode(userSettings.SportMode));
                }
                if (e.PropertyName == nameof(_userSettings.UseLogoOnIce))
                {
                    setupLogoOnice();
                }
            };

            _synchronizedUserSettings.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(_synchronizedUserSettings.ClubIcon))
                {
                    setupLogoOnice();
                }
            };

            // Raising the flag makes the first opening call UpdateTranslation again through
            // updateLanguageIfNeeded, even though the next line already applies it.
            _languageInvalidated = true;

            _creatorControl.UpdateTranslation(_localizator);
        }

        /// <summary>
        /// prepareForCreator throws before the callback is replaced, so a busy session keeps its
        /// own callback.
        /// </summary>
        public void Edit(Spielfeld_DataModel model, AudioClip audioComment, Action<Spielfeld_DataModel, Byte[], AudioClip> onExitCreator)
        {
            prepareForCreator();

            _onExitCreator = onExitCreator;

            _creatorControl.EditExistingScene(model, exitEditorDelegate, audioComment);
        }

        public void EditVideo(Spielfeld_DataModel model, string videoPath, AudioClip audioComment, Action<Spielfeld_DataModel, Byte[], AudioClip> onExitCreator)
        {
            prepareForCreator();

            _onExitCreator = onExitCreator;

            _creatorControl.EditExistingVideo(model, exitEditorDelegate, videoPath, audioComment);
        }

        /// <summary>
        /// lastSelectedOrganisationId is updated only after prepareSponsors, because that method
        /// compares the new id against the previous one. A null scene name is shown as an empty
        /// string.
        /// </summary>
        public void Show(TELTALIA.Models.Scene scene, Spielfeld_DataModel model, string audioCommentPath)
        {
            prepareForCreator();
            prepareAudioComment(audioCommentPath);
            prepareSponsors(scene.OrganisationUid);
            lastSelectedOrganisationId = scene.OrganisationUid;
            _creatorControl.StartPlayer(model, exitPlayerDelegate, scene.Name ?? "", _audioComment);
        }

        /// <summary>
        /// A null model falls back to the default video model. Sponsors and the last organisation
        /// are not touched.
        /// </summary>
        public void ShowVideo(Spielfeld_DataModel model, string videoPath, string audioCommentPath)
        {
            prepareForCreator();
            prepareAudioComment(audioCommentPath);

            _creatorControl.StartVideoPlayer(model ?? Spielfeld_DataModel.GetDefaultDataModel_ForVideo(), exitPlayerDelegate, videoPath, _audioComment);
        }

        /// <summary>
        /// Throws InvalidOperationException if a session is already open. Otherwise it refreshes
        /// the language and marks the creator busy before hiding the main panel.
        /// </summary>
        private void prepareForCreator()
        {
            if (_creatorInUse)
            {
                throw new InvalidOperationException();
            }

            updateLanguageIfNeeded();

            _creatorInUse = true;

            _mainPanel.Content.Visibility = Noesis.Visibility.Hidden;
        }

        /// <summary>
        /// Destroys the previous clip before loading a new one. A null or empty path leaves no
        /// clip.
        /// </summary>
        private void prepareAudioComment(string audioCommentPath)
        {
            if (_audioComment != null)
            {
                GameObject.Destroy(_audioComment);
                _audioComment = null;
            }

            if (!string.IsNullOrEmpty(audioCommentPath))
            {
                _audioComment = Utilities.AudioUtilities.LoadAudioClipFromFile(audioCommentPath);
            }
        }

        /// <summary>
        /// Skips only when the last id is non-null and equal. If the last id was 5 and the new one
        /// is 5, it returns. If both are null, the sponsors are loaded again.
        /// </summary>
        private void prepareSponsors(int? organisationId)
        {
            if (lastSelectedOrganisationId != null)
            {
                if (organisationId == lastSelectedOrganisationId)
                {
                    return;
                }
            }

            (var sponsoren_boards_endzone_left, var sponsoren_boards_left1, var sponsoren_boards_right1, var sponsoren_boards_endzone_right, var sponsoren_boards_endzone_left_purple, var sponsoren_boards_right2, var sponsoren_boards_left2, var sponsoren_boards_right3) = _sponsors.GetSponsors(organisationId);

            _creatorControl.SetSponsor_Code41_BoardsEndzoneLeftOfGoal(sponsoren_boards_endzone_left_purple);
            _creatorControl.SetSponsor_Code42_BoardsEndzoneRightOfGoal(sponsoren_boards_right2);
            _creatorControl.SetSponsor_Code21_BoardsLeft1(sponsoren_boards_left1);
            _creatorControl.SetSponsor_Code51_BoardsLeft2(sponsoren_boards_left2);
            _creatorControl.SetSponsor_Code22_BoardsRight1(sponsoren_boards_right1);
            _creatorControl.SetSponsor_Code52_BoardsRight2(sponsoren_boards_right3);
            _creatorControl.SetSponsor_Code1_Eis(sponsoren_boards_endzone_left);
            _creatorControl.SetSponsor_Code3_Net(sponsoren_boards_endzone_right);
        }

        /// <summary>
        /// Asks the static CreatorControl.Instance rather than the injected control.
        /// </summary>
        public bool SupportsModel(Spielfeld_DataModel model)
        {
            return CreatorControl.Instance.CanPlayThisDatamodel(model);
        }

        /// <summary>
        /// For an editable file, the model is kept and a texture is requested, and onCaptureScene
        /// finishes the exit. Otherwise the creator stops and the callback gets three nulls.
        /// </summary>
        private void exitEditorDelegate(CreatorState state)
        {
            _mainPanel.Content.Visibility = Noesis.Visibility.Visible;

            if (CreatorControl.Instance.GetFileCanBeEdited())
            {
                _tmpModel = _creatorControl.GetSpielfeld_DataModel();
                _creatorControl.GetTexture(onCaptureScene);
            }
            else
            {
                exitCreator();
                _onExitCreator(null, null, null);
            }
        }

        /// <summary>
        /// The texture is destroyed right after encoding. The callback runs before exitCreator
        /// clears the busy flag, so starting a new session from inside the callback throws.
        /// </summary>
        private void onCaptureScene(Texture2D texture)
        {
            Byte[] thumb = texture.EncodeToJPG();
            GameObject.Destroy(texture);

            _onExitCreator(_tmpModel, thumb, CreatorControl.Instance.GetAudioCommentClip());

            exitCreator();
        }

        private void exitCreator()
        {
            _creatorControl.StopCreator();
            _creatorInUse = false;
        }

        /// <summary>
        /// Closing the player restores the panel and stops the creator without calling any
        /// callback.
        /// </summary>
        private void exitPlayerDelegate(CreatorState state)
        {
            _mainPanel.Content.Visibility = Noesis.Visibility.Visible;

            exitCreator();
        }

        private void updateLanguageIfNeeded()
        {
            if (_languageInvalidated)
            {
                _creatorControl.UpdateTranslation(_localizator);
                _languageInvalidated = false;
            }
        }

        /// <summary>
        /// There are three cases. With the logo on and a club icon set, the icon is used. With the
        /// logo on and no icon, the bundled ice logo file is read from the settings folder. With
        /// the logo off, it is cleared with null.
        /// </summary>
        private void setupLogoOnice()
        {
            if (_userSettings.UseLogoOnIce && _synchronizedUserSettings.ClubIcon != null)
            {
                _creatorControl.SetLogoOnIce(_synchronizedUserSettings.ClubIcon);
            }
            else if (_userSettings.UseLogoOnIce && _synchronizedUserSettings.ClubIcon == null)
            {
                _creatorControl.SetLogoOnIce(File.ReadAllBytes(_application.TELTALIAIceLogoPath));
            }
            else
            {
                _creatorControl.SetLogoOnIce(null);
            }
        }

        /// <summary>
        /// Any sport mode not listed throws NotImplementedException, including from the constructor
        /// and the settings handler.
        /// </summary>
        private static Sportmode ConvertSportMode(TELTALIA.Models.SportMode sportMode)
        {
            return sportMode switch
            {
                TELTALIA.Models.SportMode.IceHockey => Sportmode.EISHOCKEY,
                TELTALIA.Models.SportMode.Inline => Sportmode.INLINE,
                TELTALIA.Models.SportMode.Ringette => Sportmode.RINGETTE,
                _ => throw new NotImplementedException(),
            };
        }
    }
}
