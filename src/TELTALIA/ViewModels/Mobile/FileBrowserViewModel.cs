/*
 * Mobile file browser that keeps all browsing behaviour of the shared view model and changes only
 * how a scene is deleted. Deletion waits for the user to confirm in an option dialog. On
 * confirmation a purchased scene stays in the repository, flagged hidden, and any other scene is
 * removed from storage. In both cases the scene leaves the on-screen list and the selection is
 * cleared.
 */
using System;
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Helpers;
using TELTALIA.Logging;
using TELTALIA.Models;
using TELTALIA.Utilities;
using SqliteExtensions.Synchronization;
using Microsoft.Data.Sqlite;

namespace TELTALIA.ViewModels.Mobile
{
    public class FileBrowserViewModel : Shared.FileBrowserViewModel
    {

        public FileBrowserViewModel(ISceneRepository sceneRepository, LevelRepository levelRepository, TagRepository tagRepository, IPackageRepository packageRepository, IArticleRepository articleRepository,
        ShopService shopService, IUserSettings userSettings, IHCVApplication application, ICreatorPresenter creatorPresenter, IImagePresenter imagePrsenter, IOptionDialogPresenter dialogPreseter,
        IWarningDialogPresenter warningDialog, IProgressPresenter progressPresenter, FileUtilities fileUtilities, Localizator localizator, ISceneUtilities sceneUtilities, IPdfService pdfService,
        IPdfPresenter pdfPresenter, ShareHelper shareHalper,SynchronizationService synchronizationService, SqliteConnection sqliteConnection, IEventLogger eventLogger)
        : base(sceneRepository, levelRepository, tagRepository, packageRepository, articleRepository, shopService, userSettings, application, creatorPresenter, imagePrsenter, dialogPreseter, warningDialog, progressPresenter,
               fileUtilities, localizator, sceneUtilities,pdfService, pdfPresenter, shareHalper,synchronizationService,sqliteConnection,eventLogger)
        {
        }

        /// <summary>
        /// The confirm callback reads SelectedScene when it fires, not when the command runs, so
        /// the selection must still be set at that moment.
        /// </summary>
        protected override void execute_DeleteScene(object o)
        {
            _dialogPresneter.Show("Delete file", "Are you sure that you want to delete this file?", "Yes", "No", () =>
            {
                // Purchased scenes are not removed from the repository; they are flagged hidden
                // and saved with Update instead.
                if (SelectedScene.Flags.HasFlag(SceneFlags.Purchased))
                {
                    SelectedScene.IsHidden = true;
                    _sceneRepository.Update(SelectedScene);
                }
                else
                {
                    _sceneRepository.Remove(SelectedScene);
                }
                // The list entry is dropped before SelectedScene is cleared, because Remove needs
                // the reference that is still set.
                Scenes.Remove(SelectedScene);
                SelectedScene = null;

            }, null);
        }
    }
}
