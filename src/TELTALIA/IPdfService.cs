using System;
using TELTALIA.Models;

namespace TELTALIA
{
    /// <summary>
    /// Writes printable PDF sheets of packages and drills to a file path. A null date prints the
    /// current date; with an archive, the previews are read from its extracted files.
    /// </summary>
    public interface IPdfService
    {
        void PackageToPdf(string filePath, Package package, DateTime? dateTime, HockeyArchive archive);
        void PackageToPdfCompact(string filePath, Package package, DateTime? dateTime, HockeyArchive archive);
        void SingleDrillToPdf(string filePath, Scene drill, DateTime? dateTime = null);
        void SingleDrillToPdfLargeText(string filePath, Scene drill, DateTime? dateTime = null);
    }
}
