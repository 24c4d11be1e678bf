/*
 * Holds application-wide constants: the version header name, the PDF extension, the member types
 * allowed to edit or create packages, accepted date formats and one organisation uid. The lists
 * and the uid are mutable static fields, not constants.
 */
using System.Collections.Generic;

namespace TELTALIA
{
    public static class Const
    {
        public const string ApplicationVersionHeaderName = "TELTALIA-Application-Version";
        public const string PdfFileExtension = "pdf";

        public static List<Models.OrganisationMemberType> AllowEditForMemberTypes = new List<Models.OrganisationMemberType>()
        {
            Models.OrganisationMemberType.Admin,
            Models.OrganisationMemberType.ContentManager,
            Models.OrganisationMemberType.ContentProvider,
        };

        /// <summary>
        /// This is a subset of the edit list: ContentProvider may edit but is not included here for
        /// creating packages.
        /// </summary>
        public static List<Models.OrganisationMemberType> AllowCreatePackageForMemberType = new List<Models.OrganisationMemberType>()
        {
            Models.OrganisationMemberType.Admin,
            Models.OrganisationMemberType.ContentManager
        };

        /// <summary>
        /// Holds both a day-first and a month-first pattern. How they are tried is up to the code
        /// that reads the list.
        /// </summary>
        public static List<string> SupportedDateFormats = new List<string>() { "d. M. yyyy", "M. d. yyyy" };

        public static int DrillStoreOrganisationUid = 1;
    }
}
