namespace TELTALIA.Models
{
    /// <summary>
    /// The role of a user in an organisation.
    /// </summary>
    public enum OrganisationMemberType
    {
        Admin,
        ContentManager,
        ContentProvider,
        WebmasterAdmin,
        Member
    }
}
