namespace TELTALIA.Models
{
    /// <summary>
    /// Extra rights of an account.
    /// </summary>
    public enum UserPermission
    {
        None,
        ContentManagement
    }
}
