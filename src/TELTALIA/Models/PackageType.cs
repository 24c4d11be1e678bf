namespace TELTALIA.Models
{
    /// <summary>
    /// The kind of a package; a new package is Single.
    /// </summary>
    public enum PackageType
    {
        Single,
        Group,
        DownlodablePackage,
        DownlodableGroup,
        RecievedGroup,
        NaP
    }
}
