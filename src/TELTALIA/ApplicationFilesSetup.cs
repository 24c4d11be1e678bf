/*
 * Makes sure the persistent settings folder holds the bundled files listed by the application,
 * along with a version.txt stamp. Setup takes the first matching case: the folder is missing, the
 * version file is missing, a listed file is missing, or the stored version is older than the
 * application's Version. Every case except the last, when up to date, copies the bundled files
 * again. After that it always makes sure the imported-packages and temporary folders exist. Any
 * exception is logged and rethrown to the caller.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace TELTALIA
{
    public class ApplicationFilesSetup
    {
        private readonly ILogger logger;
        private readonly IHCVApplication application;

        public ApplicationFilesSetup(ILogger logger, IHCVApplication application)
        {
            this.logger = logger;
            this.application = application;
        }

        /// <summary>
        /// The checks run in this order so the version file is known to exist before it is parsed.
        /// For example, if version.txt holds "17" and Version is 18, the files are copied and the
        /// stamp becomes "18". If it holds "18", nothing is copied.
        /// </summary>
        public void Setup()
        {
            try
            {
                var version_file = Path.Combine(application.ApplicationSettingsDataFolder, "version.txt");

                if (!Directory.Exists(application.ApplicationSettingsDataFolder))
                {
                    logger?.LogInformation(application.ApplicationSettingsFolderName + " does not exists. Setting up " + application.ApplicationSettingsFolderName + ".");
                    
                    Directory.CreateDirectory(application.ApplicationSettingsDataFolder);
                    // On first setup the stamp is written as soon as the folder is created, before
                    // the copy runs.
                    File.WriteAllText(version_file, application.Version.ToString());

                    moveFilesFromStreaimgAssetsToPersistentFolder();
                }
                else if (!File.Exists(version_file))
                {
                    logger?.LogInformation("Version file does not exists. Setting up " + application.ApplicationSettingsFolderName + ".");

                    // Set version to current version, because the file has not been there.
                    File.WriteAllText(version_file, application.Version.ToString());

                    moveFilesFromStreaimgAssetsToPersistentFolder();
                }
                else if (isAnyFileMissing())
                {
                    // We are missing some files... Let's try to fix the problem by copying the files again.
                    logger?.LogInformation("Some files are missing from the " + application.ApplicationSettingsFolderName + ". Setting up " + application.ApplicationSettingsFolderName + ".");

                    // This branch leaves version.txt as it is, because the file exists and still
                    // holds the stored version.
                    moveFilesFromStreaimgAssetsToPersistentFolder();
                }
                else
                {
                    // Convert.ToInt32 throws FormatException on non-numeric contents. The catch
                    // below logs it and rethrows it.
                    int fileContent = Convert.ToInt32(File.ReadAllText(version_file));
                    // A stored version that is equal or newer leaves every file untouched.
                    if (fileContent < application.Version)
                    {
                        logger?.LogInformation($"Upgrading {application.ApplicationSettingsFolderName} to version: {application.Version}");

                        moveFilesFromStreaimgAssetsToPersistentFolder();

                        File.WriteAllText(application.ApplicationSettingsDataFolder + "/version.txt", application.Version.ToString());
                    }
                }

                // These two folder checks run after whichever branch above was taken, on every
                // call.
                if (!Directory.Exists(application.ImportedPackagesFolder))
                {
                    Directory.CreateDirectory(application.ImportedPackagesFolder);
                }

                if (!Directory.Exists(application.TemporaryFolderPath))
                {
                    Directory.CreateDirectory(application.TemporaryFolderPath);
                }
            }
            catch (Exception exp)
            {
                logger?.LogError(exp, "Error during application settings setup.");
                throw exp;
            }
        }

        /// <summary>
        /// Stops at the first missing file. Entries are relative, so "PDF Fonts/zh-CN-SimSun.ttf"
        /// is checked inside the PDF Fonts subfolder of the settings folder.
        /// </summary>
        private bool isAnyFileMissing()
        {
            foreach (var file in application.FilesFromStreamingFolder)
            {
                if (!File.Exists(Path.Combine(application.ApplicationSettingsDataFolder, file)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies each listed file from the streaming assets into the settings folder and leaves
        /// the source in place. Missing or failed sources are skipped without stopping the loop.
        /// </summary>
        private void moveFilesFromStreaimgAssetsToPersistentFolder()
        {
            foreach (var file in application.FilesFromStreamingFolder)
            {
                // Splits off the subfolder part of the entry. For "PDF
                // Fonts/en-US-NunitoSans-Light.ttf" the last slash is at index 9, so "PDF Fonts"
                // is created before the copy.
                int lastIndex = file.LastIndexOf("/", StringComparison.Ordinal);
                if (lastIndex > -1)
                {
                    createDirectoryStructure(application.ApplicationSettingsDataFolder, file.Substring(0, lastIndex));
                }

                string sourceFilePath = Path.Combine(Application.streamingAssetsPath, file);

                // On  redmi note 7 android device... File.Exists returns false even when the file exists on the streaming assets folder...
                if (Application.platform == RuntimePlatform.Android)
                {
                    using (UnityWebRequest uwr = UnityWebRequest.Get(sourceFilePath))
                    {
                        var op = uwr.SendWebRequest();
                        // Busy-waits until the request finishes, which blocks the calling thread
                        // for each file.
                        while (!op.isDone) { }
                        if (uwr.result == UnityWebRequest.Result.Success)
                        {
                            File.WriteAllBytes(application.ApplicationSettingsDataFolder + "/" + file, uwr.downloadHandler.data);
                        }
                        else
                        {
                            // On failure the error is logged and that file is not written, but the
                            // loop goes on.
                            Debug.LogError(uwr.error);
                        }
                    }

                    // Skips the File.Exists and File.Copy path below, which is used on the other
                    // platforms.
                    continue;
                }

                if (File.Exists(sourceFilePath))
                {
                    if (File.Exists(application.ApplicationSettingsDataFolder + "/" + file))
                    {
                        // The old copy is deleted first because File.Copy without the overwrite
                        // flag throws when the target already exists.
                        File.Delete(application.ApplicationSettingsDataFolder + "/" + file);
                    }

                    File.Copy(sourceFilePath, application.ApplicationSettingsDataFolder + "/" + file);
                }
            }
        }

        /// <summary>
        /// Creates each prefix of the relative path in turn. For "a/b" under root it checks root/a
        /// and then root/a/b.
        /// </summary>
        private static void createDirectoryStructure(string rootDirectoryPath, string relativePath)
        {
            var paths = relativePath.Split('/');

            for (int i = 0; i < paths.Length; i++)
            {
                var path = rootDirectoryPath + "/" + string.Join("/", paths.Take(i + 1).ToArray());
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
        }
    }
}
