/*
 * Supplies the application's version numbers, its platform and every folder and file path, all
 * built on Unity's persistentDataPath, which is captured in the constructor. Bundled files live in
 * the settings folder. FilesFromStreamingFolder lists those files for the setup copy, and the
 * image, font and text properties point at entries in that list. The server URL comes from an
 * environment variable with a fixed fallback. An extension method builds unique temporary file
 * paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TELTALIA
{
    public class TELTALIAApplication : IHCVApplication
    {
        /// <summary>
        /// Compared with version.txt during setup. Raising this number makes existing installs copy
        /// the bundled files again.
        /// </summary>
        public int Version => 18;

        public string ApplicationSettingsFolderName => "ApplicationSettings";

        public string ApplicationSettingsDataFolder
        {
            get
            {
                return Path.Combine(_persistentFolder, this.ApplicationSettingsFolderName);
            }
        }

        public string AppDataFolder
        {
            get
            {
                return _persistentFolder;
            }
        }       

        /// <summary>
        /// The relative path already starts with "/", so plain concatenation gives
        /// persistentDataPath followed by "/ImportedPackages".
        /// </summary>
        public string ImportedPackagesFolder
        {
            get
            {
                return _persistentFolder + this.ImportedPackagesFolderRelativePath;
            }
        }

        public string ImportedPackagesFolderRelativePath => "/ImportedPackages";

        public string ApplicationVersion { get; private set; }

        public int BundleVersion { get; private set; }

        public bool IsMobileVersion { get; private set; }

        /// <summary>
        /// Read on every access. The fallback applies when the variable is not set.
        /// </summary>
        public String ServerURL => Environment.GetEnvironmentVariable("TELTALIA_SERVER_URL") ?? "https://api.drillboard.example";

        public string EmptyCourtHockeyImagePath
        {
            get
            {
                return ApplicationSettingsDataFolder + "/forPdfHockeyRink2022.jpg";
            }
        }

        public string EmptyCourtInlineImagePath
        {
            get
            {
                return ApplicationSettingsDataFolder + "/forPdfInlineRink2022.jpg";
            }
        }

        public string EmptyCourtRingetteImagePath
        {
            get
            {
                return ApplicationSettingsDataFolder + "/forPdfRingetteRink2022.jpg";
            }
        }

        public string AzureAccount => "<azure-storage-account>";

        public string AzureAccessKey => "<azure-storage-access-key>";

        public string DefaultClubIconImagePath
        {
            get
            {
                return ApplicationSettingsDataFolder + "/TELTALIA_logo.jpg";
            }
        }

        public string TELTALIAPdfLogoPath
        {
            get
            {
                return ApplicationSettingsDataFolder + "/TELTALIAPdfLogo.jpg";
            }
        }

        public string TELTALIAIceLogoPath
        {
            get
            {
                return ApplicationSettingsDataFolder + "/TELTALIAIceLogo.png";
            }
        }

        /// <summary>
        /// Returns a new array on each access. Entries are relative to both the streaming assets
        /// and the settings folder. A file that a path property points at is only copied by setup
        /// if it appears here, and entries containing "/" get their subfolder created first.
        /// </summary>
        public IEnumerable<string> FilesFromStreamingFolder
        {
            get
            {
                return new string[] {
                    "forPdfHockeyRink2022.jpg",
                    "forPdfInlineRink2022.jpg",
                    "forPdfRingetteRink2022.jpg",
                    "TELTALIA_logo.jpg",
                    "TELTALIAPdfLogo.jpg",
                    "TELTALIAIceLogo.png",
                    "forPdfHalfCourtHockey.jpg",
                    "forPdfHalfCourtInline.jpg",
                    "forPdfHalfCourtRingette.jpg",
                    "jersey_black.jpg",
                    "jersey_white.jpg",
                    "jersey_blue.jpg",
                    "jersey_yellow.jpg",
                    "jersey_red.jpg",
                    "jersey_green.jpg",
                    "PDF Fonts/zh-CN-SimSun.ttf",
                    "PDF Fonts/en-US-NunitoSans-Light.ttf",
                    "PDF Fonts/en-US-NunitoSans-SemiBold.ttf",
                    "PrivacyPolicyAndTermsAndConditions.txt"
                };
            }
        }

        public string HalfCourtHockeyImagePath
        {
            get
            {
                return ApplicationSettingsDataFolder + "/forPdfHalfCourtHockey.jpg";
            }
        }

        public string HalfCourtInlineImagePath
        {
            get
            {
                return ApplicationSettingsDataFolder + "/forPdfHalfCourtInline.jpg";
            }
        }

        public string HalfCourtRingetteImagePath
        {
            get
            {
                return ApplicationSettingsDataFolder + "/forPdfHalfCourtRingette.jpg";
            }
        }

        public string JerseyBlackImagePath
        {
            get
            {
                return ApplicationSettingsDataFolder + "/jersey_black.jpg";
            }
        }

        public string JerseyWhiteImagePath
        {
            get
            {
                return ApplicationSettingsDataFolder + "/jersey_white.jpg";
            }
        }

        public string JerseyBlueImagePath
        {
            get
            {
                return ApplicationSettingsDataFolder + "/jersey_blue.jpg";
            }
        }

        public string JerseyYellowImagePath
        {
            get
            {
                return ApplicationSettingsDataFolder + "/jersey_yellow.jpg";
            }
        }

        public string JerseyGreenImagePath
        {
            get
            {
                return ApplicationSettingsDataFolder + "/jersey_green.jpg";
            }
        }

        public string JerseyRedImagePath
        {
            get
            {
                return ApplicationSettingsDataFolder + "/jersey_red.jpg";
            }
        }

        public Models.Platform Platform
        {
            get
            {
                // Editor and player builds map to the same platform. Any other platform, such as a
                // Linux player, is reported as Windows.
                switch (Application.platform)
                {
                   case RuntimePlatform.WindowsEditor:
                       return Models.Platform.Windows; 

                   case RuntimePlatform.WindowsPlayer:
                       return Models.Platform.Windows; 

                   case RuntimePlatform.OSXEditor:
                       return Models.Platform.Mac; 

                   case RuntimePlatform.OSXPlayer:
                       return Models.Platform.Mac; 

                   case RuntimePlatform.IPhonePlayer:
                       return Models.Platform.iOs;

                   case RuntimePlatform.Android:
                       return Models.Platform.Android;
                       
                   default:
                        return Models.Platform.Windows; 
                }
            }
        }

        /// <summary>
        /// Shared by all instances and joined to the persistent folder with "/".
        /// </summary>
        private static String temporaryFolderName = "tmp";

        public string TemporaryFolderPath
        {
            get
            {
                return _persistentFolder + "/" + temporaryFolderName;
            }
        }

        public String PdfStandardFont
        {
            get
            {
                return Path.Combine(ApplicationSettingsDataFolder, "PDF Fonts", "en-US-NunitoSans-Light.ttf");
            }
        }

        public String PdfStandardFontBold
        {
            get
            {
                return Path.Combine(ApplicationSettingsDataFolder, "PDF Fonts", "en-US-NunitoSans-SemiBold.ttf");
            }
        }

        public String PdfChineseFont
        {
            get
            {
                return Path.Combine(ApplicationSettingsDataFolder, "PDF Fonts", "zh-CN-SimSun.ttf");
            }
        }

        public String PdfChineseFontBold
        {
            get
            {
                return Path.Combine(ApplicationSettingsDataFolder, "PDF Fonts", "zh-CN-SimSun.ttf");
            }
        }

        public string PrivacyPolicyAndTermsAndConditions
        {
            get
            {
                return Path.Combine(ApplicationSettingsDataFolder, "PrivacyPolicyAndTermsAndConditions.txt");
            }
        }

        /// <summary>
        /// Assigned once in the constructor. Every path getter rebuilds its path from it on each
        /// access.
        /// </summary>
        private string _persistentFolder;

        public TELTALIAApplication(string applicationVersion, int bundleVersion, bool isMobileVersion)
        {
            this.ApplicationVersion = applicationVersion;
            this.BundleVersion = bundleVersion;
            this.IsMobileVersion = isMobileVersion;

            _persistentFolder = Application.persistentDataPath;
        }

        /// <summary>
        /// False only on the iPhone player.
        /// </summary>
        public bool AllowedToOpenDrillStoreLink => Application.platform != RuntimePlatform.IPhonePlayer;

    }

    public static class TELTALIAApplicationExtensionMethods
    {
        /// <summary>
        /// Joins a new GUID, a dot and the extension. For example, "pdf" gives
        /// tmp/&lt;guid&gt;.pdf. Pass the extension without a dot. The folder must already exist,
        /// which setup ensures.
        /// </summary>
        public static string GetTemporaryFilePath(this IHCVApplication application, string extension)
        {
            return Path.Combine(application.TemporaryFolderPath, Guid.NewGuid() + "." + extension);
        }
    }
}
