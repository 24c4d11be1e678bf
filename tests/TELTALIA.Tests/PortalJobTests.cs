/*
 * Tests the portal, the drill store, the shop, the licence page and received packages against the
 * server from the test fixture, in two ways. Tests built on Device construct each view model by
 * hand from that device's services. Tests built on PlayerSession run the whole app, log in through
 * the login view and take view models and repositories from App's user scope, so they get the same
 * instances the views bind to. Server calls with success and error callbacks go through Wait, and
 * the tests cast its result to the success type; an error hands a code instead, so the cast fails
 * the test. Asynchronous work advances by running player frames until a condition holds, and the
 * frame limit turns a timeout into a failed assert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using GALLANIX.UI.UserControls;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Noesis;
using TELTALIA.Coach;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.Logging;
using TELTALIA.Models;
using TELTALIA.ViewModels.Coach;
using TELTALIA.ViewModels.Shared;
using UnityEngine;
using UnityStub;
using Xunit;
using Border = Noesis.Border;
using Path = System.IO.Path;
using PortalViewModel = TELTALIA.ViewModels.Mobile.PortalViewModel;
using Status = TELTALIA.ViewModels.Shared.ArticleItemViewModel.ArticleStatus;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The portal, the drill store, received packages and the permission, with the view models joined as
    /// the app joins them (from App's user scope where they take many services), against the stand-in server.
    /// </summary>
    public partial class ServerJobTests
    {
        /// <summary>
        /// Shared by every view model these tests build by hand; being static, it is loaded once
        /// for the class rather than once per test.
        /// </summary>
        private static readonly Localizator _localizator = new Localizator("Localization/KeyTranslations", "Localization/TextTranslations", "****");

        [Fact]
        public void MobilePortalListsTheOrganisationsPackagesInOrderWithTheirState()
        {
            // The portal admin account has to exist on the server before a Device is made for that
            // address.
            Register(ServerFixture.PortalAdmin);
            using (var device = new Device(_server.Url, ServerFixture.PortalAdmin))
            {
                // Two packages are created in this order, and only the first is added to the local
                // article repository below. The portal should therefore report the first as
                // downloaded and the second as ready to download.
                var first = (Article)Wait(done => device.Shop.CreatePackage(ServerFixture.Organisation, "Portal A", done, done));
                var second = (Article)Wait(done => device.Shop.CreatePackage(ServerFixture.Organisation, "Portal B", done, done));
                // Both repositories are built over the same device.Sync, so the package data the
                // article repository reads is the data it writes.
                var articles = new ArticleRepository(device.Sync, new PackageRepository(device.Sync));
                articles.Add(first);

                var portal = new PortalViewModel(device.Shop, articles, device.Settings, _localizator);
                // Navigation requests from the portal are ignored; only its own loading is under
                // test.
                portal.NavigateTo((name, args) => { });
                // Single throws unless the admin belongs to exactly one organisation.
                portal.SelectedOrganisation = device.Settings.Organisations.Single();

                // Selecting the organisation starts the server request; ConnectingToServer stays
                // true until the list has arrived.
                Assert.True(PlayerLoop.RunFramesUntil(() => !portal.ConnectingToServer, 500));
                // Other tests in this class create packages in the same organisation, so only the
                // two made here are compared, in the order the portal lists them.
                var listed = portal.Articles.Select(x => x.AsT0).Where(x => x.Article.Uid == first.Uid || x.Article.Uid == second.Uid).ToList();
                Assert.Equal(new[] { "Portal A", "Portal B" }, listed.Select(x => x.Article.Name));
                // Each state lines up with the name at the same position: "Portal A" is
                // downloaded, "Portal B" is not.
                Assert.Equal(new[] { Status.Downloaded, Status.ReadyToDwonload }, listed.Select(x => x.Status));
            }
        }

        [Fact]
        public void MobilePortalPackageOffersTheRestoreOfASceneWhoseFilesAreMissing()
        {
            // The mobile edition, because the portal and package details views used below are the
            // mobile ones.
            using (var session = new PlayerSession(_server, true))
            {
                session.LogIn(ServerFixture.PortalAdmin);
                // The package is created through the session's ShopService and added to its
                // article repository, so the portal lists it as downloaded.
                var article = (Article)Wait(done => session.Get<ShopService>().CreatePackage(ServerFixture.Organisation, "Portal restore", done, done));
                session.Get<IArticleRepository>().Add(article);
                // A local package with the article's uid links to a picture scene at order 1 for
                // 10 minutes. The session's data folder is new, so no files exist for that scene,
                // and that is the case the restore offer is for.
                var package = new Package { Uid = article.Uid, Name = article.Name, Type = PackageType.DownlodablePackage };
                var scene = new Scene { Name = "Breakout", Type = SceneType.Picture };
                session.Get<ISceneRepository>().Add(scene);
                session.Get<IPackageRepository>().Add(package);
                session.Get<IPackageRepository>().UpdateSceneInPackage(package, new[] { new SceneInPackage { Id = scene.Id, Minutes = 10, Order = 1 } });
                ((RadioButton)((FrameworkElement)session.Main.Child).FindName("PackagesButton")).IsChecked = true;
                ((RadioButton)session.Find<Views.Mobile.PackagesView>().FindName("PortalRadioButton")).IsChecked = true;
                // The app's own portal view model, taken from the view it is bound to.
                var portal = (PortalViewModel)session.Find<Views.Mobile.PortalView>().DataContext;
                portal.SelectedOrganisation = session.Get<IUserSettings>().Organisations.Single();
                // Articles stays null until the first load completes, hence the null-conditional
                // check compared with true.
                Assert.True(PlayerLoop.RunFramesUntil(() => portal.Articles?.Any(x => x.IsT0 && x.AsT0.Article.Uid == article.Uid) == true, 500));
                // The command takes the portal's list entry itself, not the Article inside it.
                portal.ShowDetailsCommand.Execute(portal.Articles.Single(x => x.IsT0 && x.AsT0.Article.Uid == article.Uid));
                var details = session.Find<Views.Mobile.PackageDetailsView>();
                var viewModel = (PackageDetailsViewModel)details.DataContext;
                // The package's scenes load after the details view opens, so the frames run until
                // the list exists and has an entry.
                Assert.True(PlayerLoop.RunFramesUntil(() => viewModel.ScenesInSelectedPackage?.Any() == true, 100));
                viewModel.SelectedSceneInPackage = viewModel.ScenesInSelectedPackage.Single();

                // With the scene's files missing, the restore part of the details view must be
                // shown.
                Assert.Equal(Visibility.Visible, ((UIElement)details.FindName("RestoreContainer")).Visibility);
            }
        }

        [Fact]
        public void SceneNeverUploadedIsAddedToAPortalPackage()
        {
            Register(ServerFixture.PortalAdmin);
            using (var device = new Device(_server.Url, ServerFixture.PortalAdmin))
            {
                var packages = new PackageRepository(device.Sync);
                // The same dialog instance goes into the browser and to createPortalPackage, which
                // types the name into it; two separate instances would leave the browser's dialog
                // unanswered.
                var nameDialog = new TextInputDialog { Localizator = _localizator };
                var browser = new ArticleBrowserViewModel(new ArticleRepository(device.Sync, packages), device.Shop, device.Settings, new ProgressDialog(), device.Application,
                    _localizator, device.Scenes, packages, new WarningDialog(), nameDialog);
                var item = createPortalPackage(browser, nameDialog, device.Settings, "Two on one");
                // One byte of picture content is enough to create the scene.
                var scene = device.AddPicture("Drop pass", new byte[] { 3 });
                var parameter = new AddSceneToArticleCommandParameter { Scene = scene, ArticleItem = item };

                // No organisation uid marks a scene that was never uploaded, which is the case
                // under test.
                Assert.Null(scene.OrganisationUid);
                Assert.True(browser.AddSceneToArticleCommand.CanExecute(parameter));
                browser.AddSceneToArticleCommand.Execute(parameter);

                var package = packages.GetByUid(item.Article.Uid);
                // Adding the scene uploads it and links it to the package asynchronously; the
                // frames run until the link appears.
                Assert.True(PlayerLoop.RunFramesUntil(() => packages.GetAllScenesInPackage(package).Any(), 500));
                Assert.Equal("Drop pass", packages.GetAllScenesInPackage(package).Single().Name);
                // Once added to the portal package, the scene carries the Purchased flag.
                Assert.Equal(SceneFlags.Purchased, scene.Flags);
            }
        }

        [Fact]
        public void PackageButtonReopensTheOrganisationsListAndClosesItAgain()
        {
            // The desktop edition, which has the FilesMenu and PackageButton.
            using (var app = new PlayerSession(_server, false))
            {
                app.LogIn(ServerFixture.PortalAdmin);
                // PackageButton sits inside the files menu, so the menu has to be opened first.
                Assert.True(app.Find<Button>(x => x.Name == "FilesMenu").PerformClick());
                var packageButton = app.Find<Button>(x => x.Name == "PackageButton");
                Assert.True(packageButton.PerformClick());
                var packageBrowser = (PackageBrowserViewModel)app.Find<Views.Coach.PackageBrowserView>().DataContext;
                Assert.True(PlayerLoop.RunFramesUntil(() => packageBrowser.Organisations.Any(), 500));
                // Opening the first organisation's articles brings up the article browser with
                // that organisation's icon.
                packageBrowser.Organisations[0].ShowArticlesCommand.Execute(null);
                var articles = (ArticleBrowserViewModel)app.Find<Views.Coach.ArticleBrowserView>().DataContext;
                // Each click toggles between the organisations list and the articles: after the
                // first click OrganisationIconUrl is null, after the second it is set again, and
                // after the third it is null again.
                foreach (var shown in new[] { false, true, false })
                {
                    Assert.True(packageButton.PerformClick());
                    Assert.Equal(shown, articles.OrganisationIconUrl != null);
                }
            }
        }

        [Fact]
        public void AdminSetsAPortalPackageProductionReady()
        {
            using (var app = new PlayerSession(_server, false))
            {
                app.LogIn(ServerFixture.PortalAdmin);
                var settings = app.Get<IUserSettings>();
                var browser = app.Get<ArticleBrowserViewModel>();
                // The app's ITextInputDialogPresenter is the TextInputDialog the browser asks for
                // the name, so createPortalPackage can fill it in.
                var item = createPortalPackage(browser, (TextInputDialog)app.Get<ITextInputDialogPresenter>(), settings, "Penalty kill");
                Assert.False(item.Article.ProductionReady);

                var details = app.Get<ViewModels.Shared.PackageDetailsViewModel>();
                details.NavigateTo((name, args) => { }, item.Article, false);
                // The portal admin may set the article to production ready.
                Assert.True(details.CanSetArticleToProductionReady);
                details.ProductionReadyArticle = true;
                var left = false;
                // The change is sent to the server when the view is left, and the callback fires
                // once that is done.
                details.NavigateFrom(() => left = true);

                Assert.True(PlayerLoop.RunFramesUntil(() => left, 500));
                // Each entry holds two integers and the article; only the article part is read.
                // The error callback passes only the code, so the cast fails on an error.
                var portal = (IEnumerable<(int, int, OneOf.OneOf<Article, ArticleGroup> article)>)Wait(done => app.Get<ShopService>().GetAvailableArticlesInOrganisation(ServerFixture.Organisation, done, (code, message) => done(code)));
                Assert.True(portal.Select(x => x.article).Single(x => x.IsT0 && x.AsT0.Uid == item.Article.Uid).AsT0.ProductionReady);
            }
        }

        [Fact]
        public void ReceivedPackageIsImportedWithASuccessMessage()
        {
            Register("package.sender@club.test");
            // The recipient signs up as a Player, the sender as a Coach.
            Register("package.player@club.test", ApplicationType.Player);
            using (var sender = new Device(_server.Url, "package.sender@club.test"))
            using (var recipient = new Device(_server.Url, "package.player@club.test"))
            {
                // ShareViewModel.execute_Send for a package: reserve, archive, upload, send as a Package.
                var share = sender.CreateShareService();
                // The reserved space is identified by the file id, which both the upload and the
                // message use.
                var fileId = (string)Wait(done => share.ReserveSpace(done, (code, message) => done(code)));
                var archivePath = sender.Application.TemporaryFolderPath + "/" + Path.GetRandomFileName();
                new HockeyArchive { Package = new Package { Name = "Monday", ScenesInPackage = new List<SceneInPackage>() } }.Compress(archivePath);
                using (var stream = File.OpenRead(archivePath))
                {
                    // Success hands true to Wait, and an error hands the code, which then fails
                    // the equality.
                    Assert.Equal(true, Wait(done => share.UploadFileToReservedSpace(fileId, stream, () => done(true), (code, message) => done(code), null)));
                }
                // The message goes only to the player, marked as a package, and points at the
                // uploaded file.
                Wait(done => share.SendMessage("", new[] { "package.player@club.test" }, sender.Settings.UserId, sender.Settings.Email, "Monday", RecievedFileType.Package, fileId,
                    (sentTo, failed) => done(sentTo), (code, message) => done(code)));
                var inbox = recipient.CreateShareService();
                // The fetched messages go into the recipient's received-files store, where
                // MessageDetailsViewModel looks them up by id.
                recipient.RecievedFiles.AddRange((IEnumerable<RecievedFile>)Wait(done => inbox.GetRecievedMessages(recipient.Settings.UserId, null, done, (code, message) => done(code))));

                var dialog = new DialogBox();
                var warning = new WarningDialog();
                var details = new MessageDetailsViewModel(recipient.RecievedFiles, inbox, recipient.Settings, dialog, warning, new ProgressDialog(), _localizator,
                    recipient.Application, new EventLogger(Serilog.Core.Logger.None));
                details.NavigateTo((name, args) => { }, recipient.RecievedFiles.GetLastRecieved().Id.ToString());
                details.DownloadMessageCommand.Execute(null);
                // Downloading first asks for confirmation; the left button accepts it.
                Assert.True(((Button)dialog.FindName("LeftButton")).PerformClick());

                Assert.True(PlayerLoop.RunFramesUntil(() => warning.Visibility == Visibility.Visible, 500));
                // Title and text are compared as localization keys.
                Assert.Equal("IMPORTED_SUCESFULLY_TITLE", ((TextBlock)warning.FindName("Title")).Text);
                Assert.Equal("Imported_Package_Sucesfully_Message", ((TextBlock)warning.FindName("Text")).Text);
                // A successful import marks the received file as downloaded.
                Assert.True(recipient.RecievedFiles.GetLastRecieved().IsDownloaded);
            }
        }

        [Fact]
        public void ContentManagerUnlocksAPurchasedScene()
        {
            using (var app = new PlayerSession(_server, false))
            {
                app.LogIn(ServerFixture.ContentManager);
                var scenes = app.Get<ISceneRepository>();
                // A purchased scene is one the content manager may unlock.
                var scene = new Scene { Name = "Bought drill", Flags = SceneFlags.Purchased };
                scenes.Add(scene);
                var files = app.Get<ViewModels.Shared.FileBrowserViewModel>();
                files.SelectedScene = scene;

                Assert.True(files.UnlockSceneCommand.CanExecute(null));
                files.UnlockSceneCommand.Execute(null);
                // The scene is read back from the repository, so the stored flag has changed, not
                // only the object in hand.
                Assert.Equal(SceneFlags.MyFiles, scenes.GetById(scene.Id).Flags);
            }
        }

        [Fact]
        public void DrillStorePackageIsDownloadedByAUserOfNoOrganisation()
        {
            using (var app = new PlayerSession(_server, false))
            {
                // This account belongs to no organisation.
                app.LogIn("store.user@club.test");
                var browser = app.Get<ArticleBrowserViewModel>();
                object[] details = null;
                // The arguments the browser passes on navigation are kept and handed to the
                // details view model as it would receive them.
                browser.NavigateTo((name, args) => details = args);
                Assert.True(PlayerLoop.RunFramesUntil(() => !browser.ConnectingToServer, 500));
                browser.ShowArticleDetailsCommand.Execute(browser.Articles.Single(x => x.AsT0.Article.Name == "Warm-ups"));
                app.Get<ViewModels.Shared.PackageDetailsViewModel>().NavigateTo((name, args) => { }, details);
                // Downloading asks through the app's option dialog; the left button confirms.
                Assert.True(((Button)((DialogBox)app.Get<IOptionDialogPresenter>()).FindName("LeftButton")).PerformClick());

                var articles = app.Get<IArticleRepository>();
                // The downloaded article appears in the local repository under uid 1002.
                Assert.True(PlayerLoop.RunFramesUntil(() => articles.GetByUid(1002) != null, 500));
                // The main view is still shown after the download.
                Assert.IsAssignableFrom<Views.MainView>(app.Main.Child);
            }
        }

        [Fact]
        public void ShopMarksOnlyTheFreePackagesAsOwnedForACoachWithoutLicence()
        {
            Register("no.licence@club.test");
            using (var device = new Device(_server.Url, "no.licence@club.test"))
            {
                var warning = new WarningDialog();
                var store = new InAppPurchaseStore(NullLogger<InAppPurchaseStore>.Instance, warning, device.Shop, device.Settings, _localizator, device.Application);
                var shop = new ShopViewModel(device.Shop, _localizator, store, device.Settings, warning, new ProgressDialog());
                shop.NavigateTo((name, args) => { });

                Assert.True(PlayerLoop.RunFramesUntil(() => shop.Articles != null, 500));
                // A coach without a licence is seen as an expired coach.
                Assert.Equal(UserRight.ExpiredCoach, device.Settings.UserRight);
                // Keyed by name, so a failure shows which package was wrongly marked.
                var bought = shop.Articles.Where(x => x.Article.Uid == 1001 || x.Article.Uid == 1002).ToDictionary(x => x.Article.Name, x => x.IsArticleBought);
                // Only the free package counts as owned: Warm-ups is, Breakouts is not.
                Assert.Equal(new Dictionary<string, bool> { { "Breakouts", false }, { "Warm-ups", true } }, bought);
            }
        }

        [Fact]
        public void NewLimitedCoachIsSentToThePricingPage()
        {
            Register("pricing@club.test");
            using (var device = new Device(_server.Url, "pricing@club.test"))
            {
                var warning = new WarningDialog();
                var store = new InAppPurchaseStore(NullLogger<InAppPurchaseStore>.Instance, warning, device.Shop, device.Settings, _localizator, device.Application);
                var licence = new PurchuaseCoachLicenseViewModel(_localizator, new Configuration(), store, device.Settings, warning, new ProgressDialog(),
                    new AccountManagmentService(device.Authorization, device.Application, NullLogger.Instance), new AuthenticationService(device.Application, NullLogger.Instance));
                var opened = new List<string>();
                // Opening a URL appears here as a log message, so every message is collected.
                Application.LogCallback log = (message, stackTrace, type) => opened.Add(message);
                Application.logMessageReceived += log;
                try
                {
                    licence.NavigateTo((name, args) => { });
                    licence.GoToLearnMorePageCommand.Execute(null);
                    // The learn-more command runs first, then buy, as the user would.
                    licence.BuyCommand.Execute(null);

                    Assert.True(PlayerLoop.RunFramesUntil(() => opened.Contains("OpenURL: https://sales.example/pricing/"), 500));
                    // The pricing page is opened without any warning shown.
                    Assert.NotEqual(Visibility.Visible, warning.Visibility);
                }
                finally
                {
                    // Unsubscribed in finally so that later tests, even after a failure here, add
                    // nothing to this list.
                    Application.logMessageReceived -= log;
                }
            }
        }

        /// <summary>
        /// Each registration uses its own TestApplication, disposed as soon as the account is made.
        /// </summary>
        private void Register(string email, ApplicationType type = ApplicationType.Coach)
        {
            using (var application = new TestApplication { ServerURL = _server.Url })
            {
                Register(application, email, type);
            }
        }

        /// <summary>
        /// ArticleBrowserViewModel in the user's organisation: a new package made there with the given name.
        /// </summary>
        private static ArticleItemViewModel createPortalPackage(ArticleBrowserViewModel browser, TextInputDialog nameDialog, IUserSettings settings, string name)
        {
            // The browser is opened in the user's only organisation, so the new package is a
            // portal package there.
            browser.NavigateTo((view, args) => { }, settings.Organisations.Single());
            // Creating opens the name dialog, which is answered below.
            browser.CreateNewArticleCommand.Execute(null);
            ((TextBox)nameDialog.FindName("TextBox")).Text = name;
            // PerformClick returns false if the button could not be clicked, and the assert then
            // fails.
            Assert.True(((Button)nameDialog.FindName("LeftButton")).PerformClick());
            // The package is created on the server asynchronously and appears in Articles when the
            // list reloads.
            Assert.True(PlayerLoop.RunFramesUntil(() => browser.Articles.Any(x => x.AsT0.Article.Name == name), 500));
            // Single throws if two packages have this name, so each test passes its own name.
            return browser.Articles.Select(x => x.AsT0).Single(x => x.Article.Name == name);
        }
    }
}
