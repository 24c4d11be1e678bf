namespace TELTALIA.Models
{
    /// <summary>
    /// How the package list is sorted.
    /// </summary>
    public enum PackageListOrder
    {
        ByName,
        ByCreationDate
    }
}
