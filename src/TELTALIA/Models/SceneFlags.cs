using System;

namespace TELTALIA.Models
{
    /// <summary>
    /// Where a scene comes from: the user's own files, a purchased or shared package, or an import.
    /// </summary>
    [Flags]
    public enum SceneFlags
    {
        None = 0,
        MyFiles = 1,
        Purchased = 2,
        Imported = 4
    }
}
