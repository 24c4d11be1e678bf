/*
 * Edits one scene's metadata and media (picture, video or 3D animation) and writes it back through
 * the scene repository. NavigateTo must run first: it takes the scene, its animation or stored
 * file path, and an optional preview. It then builds selectable level and tag lists, checks the
 * ones the scene already has, and clears the change flags. Imports, the creator, checkbox changes
 * and property sets all go through modelChanged, which sets the dirty flag that enables saving and
 * triggers the discard prompt. Saving copies the checked tags and levels onto the scene, adds or
 * updates it, writes only the media whose flags are set, and returns to the file browser.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using TELTALIA.DataAccess;
using TELTALIA.Logging;
using TELTALIA.Models;
using TELTALIA.Utilities;
using Newtonsoft.Json;
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using UnityEngine;

namespace TELTALIA.ViewModels.Coach
{
    public class EditFileViewModel : BaseViewModel, INavigationAware
    {
        /// <summary>
        /// Callback supplied by NavigateTo that switches views by name; every command that leaves
        /// this screen goes through it.
        /// </summary>
        private Action<string, object[]> _navigateAway;
        /// <summary>
        /// Path of a picture or video chosen in the current session; NavigateTo clears it. When
        /// set, it takes precedence over the stored scene file for the preview and is the file
        /// written on save.
        /// </summary>
        private string _importedFile;
        /// <summary>
        /// Dirty flag read by canExecute_SaveScene, RequestNavigateFrom and execute_DiscardScene.
        /// It is set by modelChanged and cleared at the end of NavigateTo, after saving and after a
        /// confirmed discard.
        /// </summary>
        private bool _modelHasChanged;
        /// <summary>
        /// Set when a new preview image was picked or returned by the creator, so save writes
        /// Preview to the repository only in that case.
        /// </summary>
        private bool _previewHasChanged;
        /// <summary>
        /// Set when the animation was replaced by a video import or by the creator. It gates
        /// writing the animation on save and, for 3D scenes, the drill event log.
        /// </summary>
        private bool _spielfeldDataModelGasChanged;

        private Scene _scene;
        private ISceneRepository _sceneRepository;
        private LevelRepository _levelRepository;
        private TagRepository _tagRepository;
        private IUserSettings _userSettings;
        private ICreatorPresenter _creatorPresenter;
        private IImagePresenter _imagePresenter;
        private IImagePicker _imagePicker;
        private IVideoPicker _videoPicker;
        private IOptionDialogPresenter _dialogPresenter;
        private IWarningDialogPresenter _warningDialogPresenter;
        private readonly IHCVApplication _application;
        private readonly IEventLogger _eventLogger;

        private byte[] _preview;
        private string _scenePreviewPath;
        /// <summary>
        /// Stored media file for picture and video scenes, taken from the second navigation
        /// parameter.
        /// </summary>
        private string _sceneFilePath;
        /// <summary>
        /// Lazy, so the clip is loaded from the repository's audio path only when the preview is
        /// opened or the scene is saved. Imports and the creator replace it with a lazy that
        /// returns null or the creator's clip.
        /// </summary>
        private Lazy<AudioClip> _audioComment;
        private Spielfeld_DataModel _animation;
        private ObservableCollection<SelectableItem<TagWithSynonyms>> _tags;
        private ObservableCollection<SelectableItem<Level>> _levels;

        /// <summary>
        /// Replacing the scene first detaches the handlers from the old scene and its Players, so
        /// edits to a scene no longer shown cannot mark this editor dirty. A non-null scene must
        /// have non-null Players.
        /// </summary>
        public Scene Scene
        {
            get => _scene;
            set
            {
                if (_scene != null)
                {
                    _scene.PropertyChanged -= sceneChangedHandlers;
                    _scene.Players.PropertyChanged -= playersChangedHandlers;
                }

                _scene = value;

                if (_scene != null)
                {
                    _scene.PropertyChanged += sceneChangedHandlers;
                    _scene.Players.PropertyChanged += playersChangedHandlers;
                }

                NotifyPropertyChanged(nameof(Scene));
            }
        }

        public byte[] Preview
        {
            get => _preview;
            set
            {
                _preview = value;
                NotifyPropertyChanged(nameof(Preview));
            }
        }

        public string ScenePreviewPath
        {
            get => _scenePreviewPath;
            set
            {
                _scenePreviewPath = value;
                NotifyPropertyChanged(nameof(ScenePreviewPath));
            }
        }

        public Spielfeld_DataModel Animation
        {
            get => _animation;
            set
            {
                _animation = value;
                NotifyPropertyChanged(nameof(Animation));
            }
        }

        public IUserSettings UserSettings => _userSettings;

        public ObservableCollection<SelectableItem<TagWithSynonyms>> Tags
        {
            get => _tags;
            set
            {
                _tags = value;
                NotifyPropertyChanged(nameof(Tags));
            }
        }

        public ObservableCollection<SelectableItem<Level>> Levels
        {
            get => _levels;
            set
            {
                _levels = value;
                NotifyPropertyChanged(nameof(Levels));
            }
        }
        public Localizator Localizator { get; private set; }

        #region Commands

        private ICommand _discardCommand;
        public ICommand DiscardCommand => _discardCommand;
        private ICommand _editLevelCommand;
        public ICommand EditLevelsCommand => _editLevelCommand;
        private ICommand _editTagCommand;
        public ICommand EditTagsCommand => _editTagCommand;
        private ICommand _importImageFromCameraCommand;
        public ICommand ImportImageFromCameraCommand => _importImageFromCameraCommand;
        private ICommand _importImageFromGalleryCommand;
        public ICommand ImportImageFromGalleryCommand => _importImageFromGalleryCommand;
        private ICommand _importVideoFromCameraCommand;
        public ICommand ImportVideoFromCameraCommand => _importVideoFromCameraCommand;
        private ICommand _importVideoFromGalleryCommand;
        public ICommand ImportVideoFromGalleryCommand => _importVideoFromGalleryCommand;
        private ICommand _importVideoThumbnailCommand;
        public ICommand ImportVideoThumbnailCommand => _importVideoThumbnailCommand;
        private ICommand _openPreviewCommand;
        public ICommand OpenPreviewCommand => _openPreviewCommand;
        private ICommand _refreshAttributesCommand;
        public ICommand RefreshAttributesCommand => _refreshAttributesCommand;
        private RelayCommand _saveCommand;
        public ICommand SaveCommand => _saveCommand;


        #endregion

        /// <summary>
        /// Stores the services and wires each command. The four import commands, open preview and
        /// save get a can-execute check; discard, level and tag editing, thumbnail import and
        /// refresh have none.
        /// </summary>
        public EditFileViewModel(
            ISceneRepository sceneRepository,
            LevelRepository levelRepository,
            TagRepository tagRepository,

            IUserSettings userSettings,
            ICreatorPresenter creatorPresenter,
            IImagePresenter imagePresenter,
            IImagePicker imagePicker,
            IVideoPicker videoPicker,
            IOptionDialogPresenter dialogPresenter,
            IWarningDialogPresenter warningDialogPresenter,

            Localizator localizator,
            IHCVApplication application,
            IEventLogger eventLogger
        )
        {
            _sceneRepository = sceneRepository;
            _levelRepository = levelRepository;
            _tagRepository = tagRepository;

            _userSettings = userSettings;
            _creatorPresenter = creatorPresenter;
            _imagePresenter = imagePresenter;
            _imagePicker = imagePicker;
            _videoPicker = videoPicker;
            _dialogPresenter = dialogPresenter;
            _warningDialogPresenter = warningDialogPresenter;
            this.Localizator = localizator;
            _application = application;
            _eventLogger = eventLogger;

            _discardCommand = new BaseCommand(execute_DiscardScene);
            _editLevelCommand = new BaseCommand(execute_EditLevel);
            _editTagCommand = new BaseCommand(execute_EditTag);
            _importImageFromCameraCommand = new RelayCommand(execute_ImportImageFromCamera, canExecute_ImportImageFromCamera, this);
            _importImageFromGalleryCommand = new RelayCommand(execute_ImportImageFromGallery, canExecute_ImportImageFromGallery, this);
            _importVideoFromCameraCommand = new RelayCommand(execute_ImportVideoFromCamera, canExecute_ImportVideoFromCamera, this);
            _importVideoFromGalleryCommand = new RelayCommand(execute_ImportVideoFromGallery, canExecute_ImportVideoFromGallery, this);
            _importVideoThumbnailCommand = new BaseCommand(execute_ImportVideoThumbnail);
            _openPreviewCommand = new RelayCommand(execute_OpenPreview, canExecute_OpenPreview, this);
            _refreshAttributesCommand = new BaseCommand(execute_RefreshAttributes);
            _saveCommand = new RelayCommand(execute_SaveScene, canExecute_SaveScene, this);
        }

        /// <summary>
        /// Expected parameters: [0] the Scene; [1] a Spielfeld_DataModel for Poomsae3D scenes,
        /// otherwise the stored file path string; [2] null or exactly a byte[] preview, where any
        /// other type throws ArgumentException. Each property set here passes through the
        /// overridden NotifyPropertyChanged and marks the model changed, which is why the flags are
        /// reset only at the end.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _importedFile = null;
            _navigateAway = navigateAway;
            Scene = parameters[0] as Scene;
            if (Scene.Type == SceneType.Poomsae3D)
            {
                Animation = parameters[1] as Spielfeld_DataModel;
            }
            else
            {
                Animation = null;
                _sceneFilePath = parameters[1] as string;
            }

            if (parameters[2] == null)
            {
                Preview = null;
            }
            else
            {
                if (parameters[2].GetType() != typeof(byte[]))
                {
                    throw new ArgumentException("Second argument must be of type byte[]");
                }

                Preview = parameters[2] as byte[];
            }

            // The loader captures Scene and asks the repository for the audio path only when Value
            // is first read.
            this._audioComment = new Lazy<AudioClip>(() => AudioUtilities.LoadAudioClipFromFile(_sceneRepository.GetAudioCommentPath(Scene)));
            updateLevels();
            updateTags();
            // Pre-checks each listed tag for which ContainsAny against the scene's stored tag
            // names returns true.
            foreach (SelectableItem<TagWithSynonyms> tag in _tags) {
                if (tag.Item.ContainsAny(Scene.Tags))
                {
                    tag.IsChecked = true;
                }
            }
            // Matches levels by Id rather than by reference, because the list items come fresh
            // from the level repository. A scene level with no matching Id is simply not shown as
            // checked.
            foreach (Level myLevel in Scene.Levels)
            {
                int selectedIndex = -1;
                for (int i = 0; i < _levels.Count; i++)
                {
                    if (_levels[i].Item.Id.Equals(myLevel.Id))
                    {
                        selectedIndex = i;
                    }
                }

                if (selectedIndex >= 0)
                {
                    _levels[selectedIndex].IsChecked = true;
                }
            }

            _modelHasChanged = false;
            _previewHasChanged = false;
            _spielfeldDataModelGasChanged = false;
            // Re-evaluates save availability now that the flags are clear; with _modelHasChanged
            // false, save stays disabled until something is edited.
            _saveCommand.UpdateCanExecute();
            // Rebuilds the tag list whenever the repository's tags change; NavigateFrom removes
            // this handler.
            _tagRepository.TagsChanged += updateTags;
        }

        /// <summary>
        /// With unsaved changes, navigateFrom runs only if the user confirms the discard dialog;
        /// otherwise navigation proceeds at once.
        /// </summary>
        public void RequestNavigateFrom(Action navigateFrom)
        {
            if (_modelHasChanged)
            {
                _dialogPresenter.Show(Localizator.GetTranslationByKey("Discard_Scene_Changes_Title"), Localizator.GetTranslationByKey("Discard_Scene_Changes_Message"), Localizator.GetTranslationByKey("Yes_Text"), Localizator.GetTranslationByKey("No_Text"), navigateFrom, null, null);
            }
            else
            {
                navigateFrom.Invoke();
            }
        }

        public void NavigateFrom(Action navigationEnded)
        {
            _tagRepository.TagsChanged -= updateTags;
            navigationEnded.Invoke();
        }

        #region Command execution

        private void execute_EditLevel(object o)
        {
            _navigateAway.Invoke("EditLevels", Array.Empty<object>());
        }

        private void execute_EditTag(object o)
        {
            _navigateAway.Invoke("EditTags", Array.Empty<object>());
        }

        /// <summary>
        /// The picker returns a path. A missing file shows a warning and leaves state unchanged;
        /// otherwise the path is kept and a JPEG preview is generated from it.
        /// </summary>
        private void execute_ImportImageFromCamera(object o)
        {
            _imagePicker.Show(MediaType.Camera, image =>
            {
                if (!(new FileInfo(image).Exists))
                {
                    this._warningDialogPresenter.Show(
                        this.Localizator.GetTranslationByKey("Importing_Nonexistent_File_Title"),
                        this.Localizator.GetTranslationByKey("Importing_Nonexistent_File_Message")
                    );
                    return;
                }

                _importedFile = image;
                Preview = _imagePicker.GetPreviewAsJpeg(image, -1, 1500);
                _previewHasChanged = true;
                modelChanged();
            });
        }

        private bool canExecute_ImportImageFromCamera(object o)
        {
            return Scene?.Type == SceneType.Picture;
        }

        /// <summary>
        /// Same flow as the camera import, but the image is chosen from the library.
        /// </summary>
        private void execute_ImportImageFromGallery(object o)
        {
            this._imagePicker.Show(MediaType.Library, image =>
            {
                if (!(new FileInfo(image).Exists))
                {
                    this._warningDialogPresenter.ShowTranslated(
                        titleKey: "Importing_Nonexistent_File_Title",
                        messageKey: "Importing_Nonexistent_File_Message"
                    );
                    return;
                }

                _importedFile = image;
                Preview = _imagePicker.GetPreviewAsJpeg(image, -1,1500);
                _previewHasChanged = true;
                modelChanged();
            });
        }

        private bool canExecute_ImportImageFromGallery(object o)
        {
            return Scene?.Type == SceneType.Picture;
        }

        /// <summary>
        /// Rejects missing files and files over 15*1024*1024 = 15,728,640 bytes, so a
        /// 16,000,000-byte clip shows the too-large warning and nothing changes. An accepted video
        /// gets a default video animation and an empty audio comment. Setting Animation and Preview
        /// marks the model changed through NotifyPropertyChanged.
        /// </summary>
        private void execute_ImportVideoFromCamera(object o)
        {
            _videoPicker.Show(MediaType.Camera, (videoPath, preview) =>
            {
                var fileInfo = new FileInfo(videoPath);
                if (!fileInfo.Exists)
                {
                    this._warningDialogPresenter.ShowTranslated(
                        titleKey: "Importing_Nonexistent_File_Title",
                        messageKey: "Importing_Nonexistent_File_Message"
                    );
                    return;
                }

                if (fileInfo.Length > 15*1024*1024)
                {
                    this._warningDialogPresenter.ShowTranslated(
                        titleKey: "Importing_Too_Large_File_Title",
                        messageKey: "Importing_Too_Large_File_Message"
                    );
                    return;
                }

                _importedFile = videoPath;
                _previewHasChanged = true;
                _spielfeldDataModelGasChanged = true;
                Animation = Spielfeld_DataModel.GetDefaultDataModel_ForVideo();
                // A lazy returning null makes saveAudioComment write nothing, so saving stores no
                // audio comment for the new video.
                _audioComment = new Lazy<AudioClip>(() => null);
                Preview = preview;
            }, 45);
        }

        private bool canExecute_ImportVideoFromCamera(object o)
        {
            return Scene?.Type == SceneType.Video;
        }

        /// <summary>
        /// Same checks and state changes as the camera import, taking the video from the library
        /// instead.
        /// </summary>
        private void execute_ImportVideoFromGallery(object o)
        {
            _videoPicker.Show(MediaType.Library, (videoPath, preview) =>
            {
                var fileInfo = new FileInfo(videoPath);
                if (!fileInfo.Exists)
                {
                    this._warningDialogPresenter.Show(
                        this.Localizator.GetTranslationByKey("Importing_Nonexistent_File_Title"),
                        this.Localizator.GetTranslationByKey("Importing_Nonexistent_File_Message")
                    );
                    return;
                }

                if (fileInfo.Length > 15*1024*1024)
                {
                    this._warningDialogPresenter.Show(
                        this.Localizator.GetTranslationByKey("Importing_Too_Large_File_Title"),
                        this.Localizator.GetTranslationByKey("Importing_Too_Large_File_Message")
                    );
                    return;
                }

                _importedFile = videoPath;
                _previewHasChanged = true;
                _spielfeldDataModelGasChanged = true;
                Animation = Spielfeld_DataModel.GetDefaultDataModel_ForVideo();
                _audioComment = new Lazy<AudioClip>(() => null);
                Preview = preview;
            }, 45);
        }

        private bool canExecute_ImportVideoFromGallery(object o)
        {
            return Scene?.Type == SceneType.Video;
        }
        /// <summary>
        /// Replaces only the preview image. Unlike the image imports, the picked path is not
        /// checked for existence and is not kept as _importedFile.
        /// </summary>
        private void execute_ImportVideoThumbnail(object o)
        {
            _imagePicker.Show(MediaType.Library, image =>
            {
                Preview = _imagePicker.GetPreviewAsJpeg(image, -1, 1500);
                modelChanged();
                _previewHasChanged = true;
            });
        }

        /// <summary>
        /// Opens the media according to the scene type. 3D scenes go to the creator, whose exit
        /// handler feeds back the result; pictures go to the image presenter; videos open in the
        /// video editor with a callback that ignores its result. Reading _audioComment.Value here
        /// is what triggers loading the audio file.
        /// </summary>
        private void execute_OpenPreview(object o)
        {
            if (_scene.Type == SceneType.Poomsae3D)
            {
                // Falls back to a default model when no animation was passed in.
                _creatorPresenter.Edit(_animation ?? Spielfeld_DataModel.GetDetaultDatamodel(), this._audioComment.Value, this.exitCreatorHandler);
            }

            if (_scene.Type == SceneType.Picture)
            {
                // A file imported this session is shown in preference to the stored scene file.
                if (_importedFile != null)
                {
                    if (!File.Exists(_importedFile))
                    {
                        this._warningDialogPresenter.Show(
                            this.Localizator.GetTranslationByKey("Playing_Missing_File_Title"),
                            this.Localizator.GetTranslationByKey("Playing_Missing_File_Message")
                        );
                    }
                    _imagePresenter.Show(_importedFile);
                    return;
                }
                if (_sceneFilePath != null)
                {
                    if (!File.Exists(_sceneFilePath))
                    {
                        this._warningDialogPresenter.Show(
                            this.Localizator.GetTranslationByKey("Playing_Missing_File_Title"),
                            this.Localizator.GetTranslationByKey("Playing_Missing_File_Message")
                        );
                    }
                    _imagePresenter.Show(_sceneFilePath);
                    return;
                }
            }

            if (_scene.Type == SceneType.Video)
            {
                // Same precedence as for pictures: the imported video first, then the stored file.
                var filePath = _importedFile ?? _sceneFilePath;
                if (filePath != null)
                {
                    if (!File.Exists(filePath))
                    {
                        this._warningDialogPresenter.ShowTranslated(
                            titleKey: "Playing_Missing_File_Title",
                            messageKey: "Playing_Missing_File_Message"
                        );
                    }
                    this._creatorPresenter.EditVideo(this._animation ?? Spielfeld_DataModel.GetDefaultDataModel_ForVideo(), filePath, this._audioComment.Value, (arg1, arg2, arg3) => { });
                }
            }
        }

        /// <summary>
        /// 3D scenes can always be previewed once a scene is set; picture and video scenes also
        /// need either an imported or a stored file.
        /// </summary>
        private bool canExecute_OpenPreview(object o)
        {
            if (_scene == null)
            {
                return false;
            }

            if (_scene.Type != SceneType.Poomsae3D && _importedFile == null && _sceneFilePath == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the level list from the repository while keeping the user's selection. Checked
        /// level ids and tag names are captured first, because updateLevels replaces the items
        /// along with their checked state. Tags are re-checked by name on the current tag list,
        /// which TagsChanged may already have rebuilt.
        /// </summary>
        private void execute_RefreshAttributes(object o)
        {
            var levels = _levels.Where(x => x.IsChecked).Select(x => x.Item.Id).ToHashSet();
            var tags = _tags.Where(x => x.IsChecked).Select(x => x.Item.Tag.Name).ToHashSet();

            updateLevels();
            foreach (SelectableItem<Level> level in _levels)
            {
                if (levels.Contains(level.Item.Id))
                {
                    level.IsChecked = true;
                }
            }

            foreach (SelectableItem<TagWithSynonyms> tag in _tags)
            {
                if (tags.Contains(tag.Item.Tag.Name))
                {
                    tag.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Order matters: the event is logged before Add or Update, so an Id still equal to
        /// Guid.Empty is reported as a new drill.
        /// </summary>
        private void execute_SaveScene(object o)
        {

            if (_scene.Type == SceneType.Poomsae3D && _spielfeldDataModelGasChanged)
            {
                _eventLogger.Log(_scene.Id == Guid.Empty ? "NewDrillCreated" : "DrillEdited");
            }

            // A scene with no flags is marked as one of the user's own files.
            if (Scene.Flags == SceneFlags.None)
            {
                Scene.Flags = SceneFlags.MyFiles;
            }
            // Syncs checked tags into the scene. A checked tag with no match is added under its
            // main name. An unchecked tag that matches has its main name and every synonym name
            // removed, so no variant keeps the scene tagged.
            foreach (SelectableItem<TagWithSynonyms> tag in Tags)
            {
                if (tag.IsChecked && !tag.Item.ContainsAny(_scene.Tags))
                {
                    _scene.Tags.Add(tag.Item.Tag.Name);
                }

                if (!tag.IsChecked && tag.Item.ContainsAny(_scene.Tags))
                {
                    _scene.Tags.Remove(tag.Item.Tag.Name); 
                    foreach (Tag2 synonym in tag.Item.Synonyms)
                    {
                        _scene.Tags.Remove(synonym.Name);
                    }
                }
            }
            
            // Levels are rebuilt from scratch, so the scene ends up with exactly the checked
            // levels, in list order.
            _scene.Levels.Clear();
            foreach (SelectableItem<Level> level in Levels)
            {
                if (level.IsChecked)
                {
                    _scene.Levels.Add(level.Item);
                }
            }
            
            // Guid.Empty marks a scene that was never stored. Such a scene gets the current user
            // as owner when UserId is positive and is added; otherwise the scene is updated, and a
            // purchased scene is flagged IsEdited.
            if (_scene.Id == Guid.Empty)
            {
                if (this._userSettings.UserId > 0)
                {
                    this.Scene.OwnerId = this._userSettings.UserId;
                }
                _sceneRepository.Add(Scene);
            }
            else
            {
                // A bitwise test, so the check also holds when Purchased is combined with other
                // flags, for example Purchased | MyFiles.
                if ((_scene.Flags & SceneFlags.Purchased) == SceneFlags.Purchased)
                {
                    _scene.IsEdited = true;
                }
                _sceneRepository.Update(_scene);
            }

            // Media is written after the scene record. 3D scenes write the animation and audio
            // only when the animation changed. Pictures write the imported file if it still
            // exists. Videos write the file, the animation when changed, and any audio comment.
            if (Scene.Type == SceneType.Poomsae3D && _spielfeldDataModelGasChanged)
            {
                _sceneRepository.AddAnimation(Scene, Animation);
                saveAudioComment(Scene, _audioComment.Value);
            }

            else if (Scene.Type == SceneType.Picture)
            {
                if (_importedFile != null)
                {
                    if (!File.Exists(_importedFile))
                    {
                        this._warningDialogPresenter.Show(
                            this.Localizator.GetTranslationByKey("Missing_Imported_File_Title"),
                            this.Localizator.GetTranslationByKey("Missing_Imported_File_Message")
                        );
                    }
                    else
                    {
                        _sceneRepository.AddPicture(Scene, _importedFile);
                    }
                }
            }
            else if (_scene.Type == SceneType.Video)
            {
                if (_importedFile != null)
                {
                    // A video imported this session but deleted before saving is reported and
                    // skipped; the scene record and the other media are still written.
                    if (!File.Exists(_importedFile))
                    {
                        this._warningDialogPresenter.Show(
                            this.Localizator.GetTranslationByKey("Missing_Imported_File_Title"),
                            this.Localizator.GetTranslationByKey("Missing_Imported_File_Message")
                        );
                    }
                    else
                    {
                        _sceneRepository.AddVideo(Scene, _importedFile);
                    }
                }

                if (_spielfeldDataModelGasChanged)
                {
                    _sceneRepository.AddAnimation2(Scene, Animation);
                }

                saveAudioComment(Scene, _audioComment.Value);
            }

            // The preview is written only when it was replaced in this session.
            if (_previewHasChanged)
            {
                _sceneRepository.AddPreview(Scene, Preview);
            }

            // The flag is cleared before leaving, so RequestNavigateFrom does not offer to discard
            // changes that were just saved.
            _modelHasChanged = false;
            _navigateAway.Invoke("FileBrowserView", null);
        }

        /// <summary>
        /// Requires content for the scene type before the dirty flag counts. For example, a picture
        /// scene with a Preview but neither an imported nor a stored file returns false even after
        /// edits.
        /// </summary>
        private bool canExecute_SaveScene(object o)
        {
            if (Scene == null)
            {
                return false;
            }
            if (Scene.Type == SceneType.Poomsae3D && Animation == null)
            {
                return false;
            }
            else if (Scene.Type == SceneType.Picture)
            {
                if (Preview == null || (_importedFile == null && _sceneFilePath == null))
                {
                    return false;
                }
            }
            else if (Scene.Type == SceneType.Video)
            {
                if (Preview == null || (_importedFile == null && _sceneFilePath == null))
                {
                    return false;
                }
            }

            return _modelHasChanged;
        }

        /// <summary>
        /// Leaves for the file browser, asking first only when there are unsaved changes.
        /// Confirming clears the dirty flag, so RequestNavigateFrom would not ask again.
        /// </summary>
        private void execute_DiscardScene(object o)
        {
            if (_modelHasChanged)
            {
                this._dialogPresenter.Show(
                    Localizator.GetTranslationByKey("Discard_Scene_Changes_Title"),
                    Localizator.GetTranslationByKey("Discard_Scene_Changes_Message"),
                    Localizator.GetTranslationByKey("Yes_Text"),
                    Localizator.GetTranslationByKey("No_Text"),
                    () => 
                    {
                        _modelHasChanged = false;
                        _navigateAway.Invoke("FileBrowserView", null);
                    },
                    null,
                    null
                );
            }
            else
            {
                _navigateAway.Invoke("FileBrowserView", null);
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Central dirty marker: every property set, item change and scene or Players change ends
        /// here, and the save command's availability is re-evaluated each time.
        /// </summary>
        private void modelChanged()
        {
            _modelHasChanged = true;
            _saveCommand.UpdateCanExecute();
        }

        /// <summary>
        /// Each call replaces the collection with fresh unchecked items labelled with their
        /// localized level names. Previous selections are lost, so callers re-check items
        /// afterwards. Setting Levels itself marks the model changed.
        /// </summary>
        private void updateLevels()
        {
            IEnumerable<Level> levels = _levelRepository.GetAll();
            Levels = new ObservableCollection<SelectableItem<Level>>();

            foreach (Level myLevel in levels)
            {
                SelectableItem<Level> level = new SelectableItem<Level>(myLevel, false);
                level.DisplayName = this.Localizator.GetTranslation(myLevel.Name);
                // Any PropertyChanged raised by an item marks the model changed.
                level.PropertyChanged += delegate
                {
                    modelChanged();
                };
                Levels.Add(level);
            }
        }
        
        private void updateTags()
        {
            IEnumerable<TagWithSynonyms> tags = _tagRepository.GetAllTagsWithSynonyms();
            Tags = new ObservableCollection<SelectableItem<TagWithSynonyms>>();

            foreach (TagWithSynonyms myTag in tags)
            {
                SelectableItem<TagWithSynonyms> tag = new SelectableItem<TagWithSynonyms>(myTag, false);
                tag.DisplayName = this.Localizator.GetTranslation(myTag.Tag.Name);
                tag.PropertyChanged += delegate
                {
                    modelChanged();
                };
                Tags.Add(tag);
            }

            // Sorting builds a second collection of the same items, so the handlers attached above
            // stay in place. Tags is assigned twice, and each assignment marks the model changed.
            Tags = Tags.OrderBy(x => x.DisplayName).ToObservableCollection();
        }

        /// <summary>
        /// Null clips are skipped. Otherwise the clip is encoded to a randomly named .mp3 in the
        /// temporary folder and the repository is given that path. The Unity clip is then
        /// destroyed, leaving _audioComment holding a destroyed object.
        /// </summary>
        private void saveAudioComment(Scene scene, AudioClip audioComment)
        {
            if (audioComment != null)
            {
                string path = Path.Combine(this._application.TemporaryFolderPath, Path.GetRandomFileName() + ".mp3");
                Mp3Utility.SaveAudioClip(audioComment, path);
                _sceneRepository.AddAudioComment(scene, path);
                UnityEngine.Object.Destroy(audioComment);
            }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Overridden so every property notification from this view model also marks the model
        /// changed, including the sets NavigateTo makes while loading data.
        /// </summary>
        protected override void NotifyPropertyChanged(string info)
        {
            modelChanged();
            base.NotifyPropertyChanged(info);
        }

        private void playersChangedHandlers(object sender, PropertyChangedEventArgs args)
        {
            modelChanged();
        }

        private void sceneChangedHandlers(object sender, PropertyChangedEventArgs args)
        {
            modelChanged();
        }

        /// <summary>
        /// A null model means the creator returned nothing, and state stays as it was. Otherwise
        /// the returned animation, preview and audio replace the current ones and both media flags
        /// are set, so saving a 3D scene writes the animation, audio comment and preview.
        /// </summary>
        private void exitCreatorHandler(Spielfeld_DataModel model, byte[] image, AudioClip audioComment)
        {
            if (model == null)
            {
                return;
            }
            Animation = model;
            Preview = image;
            _previewHasChanged = true;
            _spielfeldDataModelGasChanged = true;
            this._audioComment = new Lazy<AudioClip>(() => audioComment);
        }
        #endregion
    }
}
