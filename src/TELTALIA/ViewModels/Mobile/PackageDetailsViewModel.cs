/*
 * Mobile package details that rebuilds the scene list, lineup and statistics for the selected
 * package, and extends scene descriptions for received packages. updateSelectedPackage clears the
 * current scenes first and refills them only for single and downloadable packages. Received
 * packages take their scenes and team from the loaded _archive; other packages take them from the
 * repository and then call refreshLines. The resulting list is copied back onto the package and
 * summarised into PackageStatistics. getAboutScene adds the scene's minutes to a shortened
 * description for received packages and otherwise defers to the base class.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Helpers;
using TELTALIA.Logging;
using TELTALIA.Models;
using TELTALIA.Utilities;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using SqliteExtensions.Synchronization;

namespace TELTALIA.ViewModels.Mobile
{
    public class PackageDetailsViewModel : Shared.PackageDetailsViewModel
    {
        public PackageDetailsViewModel(IPackageRepository packageRepository, ITeamRepository teamRepository, ISceneRepository sceneRepository,
                                        IArticleRepository articleRepository, IRecievedFileRepository recievedFileRepository, IPackageInCalendarRepository packageInCalendarRepository,
                                        TagRepository tagRepository, ShopService shopService, IPdfService pdfService, IPdfPresenter pdfPresnter, ICreatorPresenter creatorPresenter, IImagePresenter imagePresnter,
                                        IUserSettings userSettings, IHCVApplication application, IOptionDialogPresenter optionDialogPresenter, IWarningDialogPresenter warningDialog, IProgressPresenter progressPresenter, ISpielfeldModelSerializer modelSerializer,
                                        ILogger logger, Localizator localizator, ISceneUtilities sceneUtilities,SynchronizationService synchronizationService,SynchronizedUserSettings synchronizedUserSettings,
                                        ShareHelper shareHelper,IEventLogger eventLogger)
                : base(packageRepository, teamRepository, sceneRepository, articleRepository, recievedFileRepository, packageInCalendarRepository, tagRepository,
                       shopService, pdfService, pdfPresnter, creatorPresenter, imagePresnter, userSettings, application, optionDialogPresenter, warningDialog, progressPresenter,
                       modelSerializer, logger, localizator, sceneUtilities,synchronizationService,synchronizedUserSettings, shareHelper,eventLogger)
        {
        }

        protected override void updateSelectedPackage()
        {
            // Clearing comes before the null check, so deselecting a package leaves an empty scene
            // list.
            ScenesInSelectedPackage.Clear();

            if (SelectedPackage == null)
                return;

            // For any other package type the scene list stays empty, and lines, team and
            // statistics are left as they were.
            if (SelectedPackage.Type == PackageType.Single || SelectedPackage.Type == PackageType.DownlodablePackage)
            {
                var scenesInPackages = _packageRepository.GetAllScenesInPackage(SelectedPackage);

                // Hidden scenes are filtered out only for single packages; downloadable packages
                // show every scene.
                if (SelectedPackage.Type == PackageType.Single)
                    scenesInPackages = scenesInPackages.Where(x => !x.IsHidden);

                if (PackageSourceType == PackageSource.Recieved)
                {
                    // Received packages use the scenes carried in _archive instead of the
                    // repository query above.
                    updateScenesList(_archive.Package.ScenesInPackage);

                    var team = _archive.Package.Team;

                    if (team != null)
                    {
                        // Empty lines are dropped, and the first remaining line becomes the
                        // selection, or null when none remain.
                        var lines = team.Lineup.Where(x => !x.IsEmpty);

                        LinesInSelectedPackage = new ObservableCollection<Line>(lines);
                        TeamInSelectedPackage = team;
                        SelectedLineInPackage = LinesInSelectedPackage?.FirstOrDefault();
                        PlayersInSelectedPackage = RosterHelpers.GetPlayersFromLines(lines);
                    }
                }
                else
                {
                    updateScenesList(scenesInPackages);
                    refreshLines();
                }

                // ToList hands the package a separate copy, so later edits to the observable list
                // do not change SelectedPackage.ScenesInPackage.
                SelectedPackage.ScenesInPackage = ScenesInSelectedPackage.ToList();
                PackageStatistics = PackageStatistics.CalculateFromScenes(ScenesInSelectedPackage);
            }
        }

        protected override string getAboutScene(SceneInPackage scene)
        {
            if (PackageSourceType == PackageSource.Recieved)
            {
                var sb = new StringBuilder(_sceneUtilities.AboutSceneWithoutLevelsAndTags(scene));
                // Example: with a header translation of "Time" and 12 minutes, the appended line
                // reads "TIME: 12" followed by a newline.
                sb.Append($"{Localizator.GetTranslationByKey("Scene_Time_List_Header").ToUpper()}: {scene.Minutes}\n");

                return sb.ToString();
            }

            return base.getAboutScene(scene);
        }
    }
}
