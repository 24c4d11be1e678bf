/*
 * Supplies the application interface for tests, rooted in a new GUID-named temporary folder that
 * is created when the instance is constructed. The settings, imported-packages and tmp paths are
 * all derived from that root on each read. Every image, logo, font and policy path returns null,
 * the streaming-folder list is empty, and the version values are zero. Dispose deletes the root
 * and everything the tests wrote beneath it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The application's folders under a new temporary folder; the other settings are empty.
    /// </summary>
    internal sealed class TestApplication : IHCVApplication, IDisposable
    {
        /// <summary>
        /// The property initializer runs once per instance, so every TestApplication gets its own
        /// folder, and separate tests do not share files.
        /// </summary>
        public string AppDataFolder { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        public string ApplicationSettingsDataFolder => Path.Combine(AppDataFolder, ApplicationSettingsFolderName);
        public string ApplicationSettingsFolderName => "ApplicationSettings";
        /// <summary>
        /// This is plain string concatenation, giving "&lt;root&gt;/ImportedPackages". Path.Combine
        /// would discard the root here, because the second part starts with a slash.
        /// </summary>
        public string ImportedPackagesFolder => AppDataFolder + ImportedPackagesFolderRelativePath;
        public string ImportedPackagesFolderRelativePath => "/ImportedPackages";
        /// <summary>
        /// The folder is created on each read. CreateDirectory does nothing when the folder already
        /// exists, so repeated reads return the same path.
        /// </summary>
        public string TemporaryFolderPath => Directory.CreateDirectory(Path.Combine(AppDataFolder, "tmp")).FullName;
        public int Version => 0;
        public string ApplicationVersion => "0";
        public bool IsMobileVersion => false;
        public string ServerURL { get; set; }
        public IEnumerable<string> FilesFromStreamingFolder => new string[0];
        public string EmptyCourtHockeyImagePath => null;
        public string EmptyCourtInlineImagePath => null;
        public string EmptyCourtRingetteImagePath => null;
        public string HalfCourtHockeyImagePath => null;
        public string HalfCourtInlineImagePath => null;
        public string HalfCourtRingetteImagePath => null;
        public string JerseyBlackImagePath => null;
        public string JerseyWhiteImagePath => null;
        public string JerseyBlueImagePath => null;
        public string JerseyYellowImagePath => null;
        public string JerseyGreenImagePath => null;
        public string JerseyRedImagePath => null;
        public string TELTALIAPdfLogoPath => null;
        public string TELTALIAIceLogoPath => null;
        public string PdfStandardFont => null;
        public string PdfStandardFontBold => null;
        public string PdfChineseFont => null;
        public string PdfChineseFontBold => null;
        public string PrivacyPolicyAndTermsAndConditions => null;

        public void Dispose()
        {
            // The recursive flag is needed because the folder is not empty after tests have
            // written settings or tmp files to it.
            Directory.Delete(AppDataFolder, true);
        }
    }
}
