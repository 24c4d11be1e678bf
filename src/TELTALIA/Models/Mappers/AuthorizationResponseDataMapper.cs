/*
 * Turns the JSON text of an authorization answer into an AuthorizationResponseData in one pass.
 * FromJson reads the top-level fields and builds one MemberInOrganisation per entry of the
 * organisations array. Every sponsor image object, whether per organisation or global, goes
 * through toSponsorImage, and every enum-valued field goes through toEnum.
 */
using System;
using System.Linq;
using GALLANIX;
using Newtonsoft.Json.Linq;

namespace TELTALIA.Models.Mappers
{
    /// <summary>
    /// Reads the answer of /app/sc/4/authorize. Enum values come as upper-case names with
    /// underscores ("CONTENT_MANAGEMENT"); the expiration date is unix time in milliseconds or null.
    /// </summary>
    public class AuthorizationResponseDataMapper
    {
        public static AuthorizationResponseData FromJson(string json)
        {
            var token = JToken.Parse(json);
            // Read as a nullable long, so a missing or JSON null value gives no date. A number is
            // taken as unix milliseconds in UTC and then converted to local time.
            var expirationDate = (long?)token["expirationDate"];
            return new AuthorizationResponseData()
            {
                UserId = (int)token["userId"],
                AccountConfirmed = (bool)token["accountConfirmed"],
                Permission = toEnum<UserPermission>(token["permission"]),
                AppVersion = toEnum<ApplicationType>(token["appVersion"]),
                DebugMode = (int?)token["debugMode"] ?? 0,
                ExpirationDate = expirationDate == null ? (DateTime?)null : DateTimeHelper.FromUnixTimeStampInMilisecondsToUtcTime(expirationDate.Value).ToLocalTime(),
                Organisations = token["organisations"].Select(x => new MemberInOrganisation()
                {
                    OrganisationUid = (int)x["organisationUid"],
                    OrganisationName = (string)x["organisationName"],
                    MemberType = toEnum<OrganisationMemberType>(x["memberType"]),
                    SponsorImages = x["sponsorImages"].Select(toSponsorImage).ToList()
                }).ToList(),
                GlobalSponsorImages = token["globalSponsorImages"].Select(toSponsorImage).ToList()
            };
        }

        private static SponsorImage toSponsorImage(JToken token)
        {
            return new SponsorImage()
            {
                PortalId = (int)token["portalId"],
                Location = (string)token["location"],
                Name = (string)token["name"],
                Updated = (long)token["updated"]
            };
        }

        private static T toEnum<T>(JToken token) where T : struct
        {
            // Underscores are removed and case is ignored, so "CONTENT_MANAGER" becomes
            // "CONTENTMANAGER" and matches OrganisationMemberType.ContentManager. A name with no
            // matching member makes Enum.Parse throw, which fails the whole FromJson call.
            return (T)Enum.Parse(typeof(T), ((string)token).Replace("_", ""), true);
        }
    }
}
