using System.Collections.Generic;

namespace TELTALIA.Models
{
    /// <summary>
    /// The user's membership in an organisation, with the organisation's colours and sponsors.
    /// </summary>
    public class MemberInOrganisation
    {
        public int OrganisationUid { get; set; }

        public string OrganisationName { get; set; }

        public OrganisationMemberType MemberType { get; set; }

        public List<SponsorImage> SponsorImages { get; set; } = new List<SponsorImage>();

        public string OrganisationBackgroundColor { get; set; }

        public string OrganisationPackageColor { get; set; }
    }
}
