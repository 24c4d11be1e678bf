namespace TELTALIA.DataAccess.AsyncActionProviders
{
    /// <summary>
    /// A scene from the shop or a portal whose files are to be downloaded, by its server uid.
    /// </summary>
    public class SceneFileDownloadParameter
    {
        public long SceneUid { get; set; }
    }
}
