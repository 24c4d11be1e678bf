/*
 * Declares the read-only values the application hands to the rest of the code: its version,
 * whether it is the mobile edition, the server address, data and temporary folders, and file paths
 * for court and jersey images, logos and PDF fonts. Every member is a getter, so callers can only
 * read these values.
 */
using System.Collections.Generic;

namespace TELTALIA
{
    /// <summary>
    /// The application's settings: version, edition, server address and the folders and files it uses.
    /// </summary>
    public interface IHCVApplication
    {
        /// <summary>
        /// An integer version kept apart from the ApplicationVersion string; AppInfoEnricher logs
        /// only the string.
        /// </summary>
        int Version { get; }

        string ApplicationVersion { get; }

        string ApplicationSettingsFolderName { get; }

        string ApplicationSettingsDataFolder { get; }

        string AppDataFolder { get; }

        string ImportedPackagesFolder { get; }

        string ImportedPackagesFolderRelativePath { get; }

        /// <summary>
        /// AppInfoEnricher adds this flag to every log entry.
        /// </summary>
        bool IsMobileVersion { get; }

        string ServerURL { get; }

        string TemporaryFolderPath { get; }

        IEnumerable<string> FilesFromStreamingFolder { get; }

        /// <summary>
        /// Court images come as empty and half variants for each of hockey, inline and ringette.
        /// </summary>
        string EmptyCourtHockeyImagePath { get; }

        string EmptyCourtInlineImagePath { get; }

        string EmptyCourtRingetteImagePath { get; }

        string HalfCourtHockeyImagePath { get; }

        string HalfCourtInlineImagePath { get; }

        string HalfCourtRingetteImagePath { get; }

        string JerseyBlackImagePath { get; }

        string JerseyWhiteImagePath { get; }

        string JerseyBlueImagePath { get; }

        string JerseyYellowImagePath { get; }

        string JerseyGreenImagePath { get; }

        string JerseyRedImagePath { get; }

        string TELTALIAPdfLogoPath { get; }

        string TELTALIAIceLogoPath { get; }

        /// <summary>
        /// The standard and Chinese PDF fonts each have a bold variant.
        /// </summary>
        string PdfStandardFont { get; }

        string PdfStandardFontBold { get; }

        string PdfChineseFont { get; }

        string PdfChineseFontBold { get; }

        string PrivacyPolicyAndTermsAndConditions { get; }
    }
}
