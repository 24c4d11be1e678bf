/*
 * Writes a fully filled settings file through one instance, then reads it back through fresh
 * instances over the same application folder, so only what the file holds can reach the
 * assertions. The first test covers the saved login, the logout that clears the user id, and the
 * later lookup by e-mail. The theory covers how UserRight is derived from the account type and the
 * expiration date.
 */
using System;
using System.Collections.Generic;
using GALLANIX.Localization;
using TELTALIA.Helpers;
using TELTALIA.Models;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The settings file written at login (LoginViewModel) and read at the next start (App).
    /// </summary>
    public class UserSettingsTests
    {
        [Fact]
        public void SavedUserIsLoadedAtTheNextStartUntilLoggedOut()
        {
            using (var application = new TestApplication())
            {
                // The stored password is the encrypted string. The assertion below compares it
                // unchanged, so the password is not encrypted again on save or load.
                var password = SecurityHelper.EncryptPasswordAsString("secret");
                // The fields cover nested lists, a date, an enum and a sponsor image, so each kind
                // of value has to survive the file.
                var settings = new XMLUserSettings(application)
                {
                    UserId = 12,
                    Email = "coach@club.example",
                    Password = password,
                    SessionId = "session",
                    ApplicationType = ApplicationType.Coach,
                    ExpirationDate = DateTime.Now.AddMonths(1),
                    SelectedLanguageTag = LanguageTag.de,
                    Organisations = new List<MemberInOrganisation>
                    {
                        new MemberInOrganisation { OrganisationUid = 3, MemberType = OrganisationMemberType.ContentManager, SponsorImages = { new SponsorImage { Location = "2_1" } } }
                    }
                };
                // Preferences must be saved along with the fixed fields.
                settings.Preferences["SelectedTeamInCalendar"] = "team";
                settings.Save();

                var loaded = new XMLUserSettings(application);
                loaded.LoadLogedInUser();
                Assert.Equal(12, loaded.UserId);
                Assert.Equal(password, loaded.Password);
                Assert.Equal(LanguageTag.de, loaded.SelectedLanguageTag);
                // This is a Coach account whose expiration date is a month ahead, so its right is
                // Coach.
                Assert.Equal(UserRight.Coach, loaded.UserRight);
                Assert.Equal("2_1", loaded.Organisations[0].SponsorImages[0].Location);
                Assert.Equal("team", loaded.Preferences["SelectedTeamInCalendar"]);

                // Log out (App.LogOutHandler), then log in again (LoginViewModel loads by e-mail).
                loaded.Password = "";
                // Logging out saves UserId 0. The next start then finds no logged-in user, but the
                // record is still kept under its e-mail.
                loaded.UserId = 0;
                loaded.Save();
                var atNextStart = new XMLUserSettings(application);
                atNextStart.LoadLogedInUser();
                Assert.Equal(0, atNextStart.UserId);
                var atLogin = new XMLUserSettings(application);
                // The e-mail differs in case from the saved one and still finds the record, as the
                // SessionId check shows.
                atLogin.LoadUser("Coach@club.example");
                Assert.Equal("session", atLogin.SessionId);
            }
        }

        /// <summary>
        /// A Player is Player even without a date. A Coach is Coach only with a future date; a
        /// Coach whose date has passed, or who has no date, is ExpiredCoach.
        /// </summary>
        [Theory]
        [InlineData(ApplicationType.Player, null, UserRight.Player)]
        [InlineData(ApplicationType.Coach, 30, UserRight.Coach)]
        [InlineData(ApplicationType.Coach, -1, UserRight.ExpiredCoach)]
        [InlineData(ApplicationType.Coach, null, UserRight.ExpiredCoach)]
        public void UserRightFollowsTheAccountTypeAndTheLicence(ApplicationType type, int? daysLeft, UserRight right)
        {
            // A null application is enough here, because reading UserRight must not need the
            // folders or the file.
            var settings = new XMLUserSettings(null)
            {
                ApplicationType = type,
                ExpirationDate = daysLeft.HasValue ? DateTime.Now.AddDays(daysLeft.Value) : (DateTime?)null
            };
            Assert.Equal(right, settings.UserRight);
        }
    }
}
