/*
 * Builds the shop, the licence window and the in-app store by hand for a coach whose licence ended
 * yesterday. The ServerURL points at a loopback port with no listener, so every server call fails.
 * The test checks that buying stays disabled and that a failed account verification shows its
 * warning. It also checks that neither the stored settings nor the live settings gain a new expiry
 * or right.
 */
using System;
using System.Net;
using System.Net.Sockets;
using GALLANIX.Localization;
using GALLANIX.UI.UserControls;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Noesis;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.Models;
using TELTALIA.ViewModels.Coach;
using TELTALIA.Views.Coach;
using UnityStub;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The drill store and the coach licence for a coach whose licence ran out, with the shop, the
    /// licence window and the in-app store joined as the app joins them, and no server answering.
    /// </summary>
    public class ShopTests
    {
        [Fact]
        public void ExpiredCoachCanNeitherBuyAPackageNorGetTheLicenceWithoutAnAnswer()
        {
            // The connection Migrate returns is disposed with the other resources at the end of
            // the test.
            using (var database = new TestDatabase())
            using (database.Migrate())
            using (var application = new TestApplication { ServerURL = "http://127.0.0.1:" + closedPort() })
            {
                var expiry = DateTime.Now.AddDays(-1);
                // An expiry of yesterday makes this coach's right ExpiredCoach, and saving the
                // settings lets the test compare them with the stored copy later.
                var settings = new XMLUserSettings(application) { UserId = 7, Email = "coach@example.org", Password = "hash", SessionId = Guid.NewGuid().ToString(), ApplicationType = ApplicationType.Coach, ExpirationDate = expiry };
                settings.Save();
                var localizator = new Localizator("Localization/KeyTranslations", "Localization/TextTranslations", "****");
                var authorization = new AuthorizationService(application, null, new ServiceCollection().AddSingleton<IUserSettings>(settings).BuildServiceProvider());
                var shopService = new ShopService(authorization, new SceneRepository(database.CreateSynchronizationService(), application, new SpielfeldModelSerializer()), application, NullLogger.Instance, settings);
                var warning = new WarningDialog();
                var progress = new ProgressDialog();
                var store = new InAppPurchaseStore(NullLogger<InAppPurchaseStore>.Instance, warning, shopService, settings, localizator, application);

                var shop = new ShopViewModel(shopService, localizator, store, settings, warning, progress);
                // Navigating to the view starts the shop's loading, and its failure sets
                // WarningMessage.
                new ShopView(shop).NavigateTo((name, args) => { });
                Assert.True(PlayerLoop.RunFramesUntil(() => shop.WarningMessage != null, 500));
                // With nothing loaded, buying a package cannot run.
                Assert.False(shop.BuyCommand.CanExecute(null));

                var licence = new PurchuaseCoachLicenseViewModel(localizator, new Configuration(), store, settings, warning, progress,
                    new AccountManagmentService(authorization, application, NullLogger.Instance), new AuthenticationService(application, NullLogger.Instance));
                var window = new PurchuaseCoachLicenseWindow(licence);
                window.NavigateTo((name, args) => { }, "Sales_Screen_Exceeded_Number_Of_Allowed_Packages");
                Assert.Same(licence, window.DataContext);
                // Buying is disabled, yet Execute is called anyway, which drives the account
                // verification that fails here.
                Assert.False(licence.BuyCommand.CanExecute(null));
                licence.GoToLearnMorePageCommand.Execute(null);
                licence.BuyCommand.Execute(null);
                Assert.True(PlayerLoop.RunFramesUntil(() => warning.Visibility == Visibility.Visible, 500));

                Assert.Equal("SUBSCRIPTION_PURCHASE_ACCOUNT_VERIFICATION_FAILURE_TITLE", ((TextBlock)warning.FindName("Title")).Text);
                var stored = new XMLUserSettings(application);
                stored.LoadUser("coach@example.org");
                // The failed verification leaves the expiry exactly as saved and the right still
                // ExpiredCoach, both on disk and in the live settings.
                Assert.Equal(expiry, stored.ExpirationDate);
                Assert.Equal(UserRight.ExpiredCoach, stored.UserRight);
                Assert.Equal(UserRight.ExpiredCoach, settings.UserRight);
            }
        }

        private static int closedPort()
        {
            // Port 0 lets the system choose a free port, which is read from the listener and
            // released again by Stop.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
