/*
 * Keeps a local cache of sponsor images under the app data folder and hands them out as raw bytes
 * for eight fixed slots. DownloadSponsorImagesInternal reads the global and per-organisation image
 * lists from the user settings. It downloads each image whose versioned file is not yet on disk,
 * then deletes cached files that no current image maps to. GetSponsors only reads from that cache,
 * so a slot is empty until a download pass has written its file. GetImageName builds each cache
 * file name and is shared by the download and read paths, so both always agree on the file for an
 * image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BestHTTP;
using TELTALIA.Models;
using Microsoft.Extensions.Logging;

namespace TELTALIA.DataAccess
{
    public class Sponsors
    {
        /// <summary>
        /// Source of both GlobalSponsorImages and each organisation's SponsorImages; read by the
        /// download pass and by GetSponsors.
        /// </summary>
        private readonly IUserSettings userSettings;
        /// <summary>
        /// Supplies AppDataFolder, the root of the image cache, and ServerURL, the base of every
        /// download URL.
        /// </summary>
        private readonly IHCVApplication application;
        private readonly ILogger logger;

        /// <summary>
        /// Recomputed from AppDataFolder on every access, so downloads, reads and cleanup all
        /// resolve to the same folder.
        /// </summary>
        public string SponsorImagesFolder => System.IO.Path.Combine(application.AppDataFolder, "SponsorImages");

        public Sponsors(IHCVApplication application, ILogger logger, IUserSettings userSettings)
        {
            this.application = application;
            this.logger = logger;
            this.userSettings = userSettings;
        }

        /// <summary>
        /// Calls DownloadSponsorImagesInternal without awaiting the returned task, so this returns
        /// once the first await inside is reached; failures are only logged there.
        /// </summary>
        public void DownloadSponsorImages()
        {
            DownloadSponsorImagesInternal();
        }

        /// <summary>
        /// Returns the slots in the order 1, 2_1, 2_2, 3, 4_1, 4_2, 5_1, 5_2; a slot is null when
        /// no cached file could be read for that location.
        /// </summary>
        public (byte[], byte[], byte[], byte[], byte[], byte[], byte[], byte[]) GetSponsors(int? organisationId)
        {
            var org = userSettings.Organisations.FirstOrDefault(x => x.OrganisationUid == organisationId);
            // When no organisation matches organisationId, every slot is filled from the global
            // images alone.
            if (org == null)
            {
                return (
                        ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "1")), // sponsor 1
                        ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "2_1")), // sponsor 2_1
                        ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "2_2")), // sponsor 2_2
                        ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "3")), // sponsor 3
                        ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "4_1")), // sponsor 4_1
                        ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "4_2")), // sponsor 4_2
                        ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "5_1")), // sponsor 5_1
                        ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "5_2")) // sponsor 5_2
                       );
            }

            // For each slot the organisation's image is used; the global image for the same
            // location replaces it when the organisation has none, its file is not downloaded yet,
            // or reading it hits an IOException. If a location repeats, FirstOrDefault picks the
            // first entry.
            var s1 = ReadBytes(org.SponsorImages.FirstOrDefault(x => x.Location == "1"));
            if (s1 == null)
            {
                s1 = ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "1"));
            }

            var s2_1 = ReadBytes(org.SponsorImages.FirstOrDefault(x => x.Location == "2_1"));
            if (s2_1 == null)
            {
                s2_1 = ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "2_1"));
            }

            var s2_2 = ReadBytes(org.SponsorImages.FirstOrDefault(x => x.Location == "2_2"));
            if (s2_2 == null)
            {
                s2_2 = ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "2_2"));
            }

            var s3 = ReadBytes(org.SponsorImages.FirstOrDefault(x => x.Location == "3"));
            if (s3 == null)
            {
                s3 = ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "3"));
            }

            var s4_1 = ReadBytes(org.SponsorImages.FirstOrDefault(x => x.Location == "4_1"));
            if (s4_1 == null)
            {
                s4_1 = ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "4_1"));
            }

            var s4_2 = ReadBytes(org.SponsorImages.FirstOrDefault(x => x.Location == "4_2"));
            if (s4_2 == null)
            {
                s4_2 = ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "4_2"));
            }

            var s5_1 = ReadBytes(org.SponsorImages.FirstOrDefault(x => x.Location == "5_1"));
            if (s5_1 == null)
            {
                s5_1 = ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "5_1"));
            }

            var s5_2 = ReadBytes(org.SponsorImages.FirstOrDefault(x => x.Location == "5_2"));
            if (s5_2 == null)
            {
                s5_2 = ReadBytes(userSettings.GlobalSponsorImages.FirstOrDefault(x => x.Location == "5_2"));
            }

            return (s1, s2_1, s2_2, s3, s4_1, s4_2, s5_1, s5_2);
        }

        /// <summary>
        /// Works in three steps: it ensures the folder exists, fetches missing global images and
        /// then organisation images one at a time, and finally prunes stale files.
        /// </summary>
        public async Task DownloadSponsorImagesInternal()
        {
            try
            {
                if (!Directory.Exists(SponsorImagesFolder))
                {
                    Directory.CreateDirectory(SponsorImagesFolder);
                }

                // Collects every path expected for a current image, whether it was already cached,
                // newly downloaded or failed, so the cleanup below keeps it.
                HashSet<string> validImagePaths = new HashSet<string>();
                foreach (var sponsorImage in userSettings.GlobalSponsorImages)
                {
                    var destinationFile = this.GetImagePath(sponsorImage);
                    validImagePaths.Add(destinationFile);
                    try
                    {
                        // The file name includes Updated, so an existing file means this exact
                        // version is cached; a new Updated value yields a new name and a fresh
                        // download.
                        if (File.Exists(destinationFile)) { continue; }
                        // Global images are requested with portal id 1, so their URL points at the
                        // organisations_1 server folder.
                        var request = DownloadFile(sponsorImage, 1);
                        // Each download is awaited before the next starts; a failing image is
                        // logged and the loop continues with the next one.
                        await request.GetHTTPResponseAsync();
                    }
                    catch (Exception e)
                    {
                        logger.LogError(e, "Failed to download sponsor image with url '{url}'", sponsorImage);
                    }
                }

                foreach (var organisation in userSettings.Organisations)
                {
                    foreach (var sponsorImage in organisation.SponsorImages)
                    {
                        var destinationFile = this.GetImagePath(sponsorImage);
                        validImagePaths.Add(destinationFile);
                        try
                        {
                            if (File.Exists(destinationFile)) { continue; }
                            // The URL uses the organisation's OrganisationUid, not the image's own
                            // PortalId.
                            var request = DownloadFile(sponsorImage, organisation.OrganisationUid);
                            await request.GetHTTPResponseAsync();
                        }
                        catch (Exception e)
                        {
                            logger.LogError(e, "Failed to download sponsor image with url '{url}'", sponsorImage);
                        }
                    }
                }

                // Runs only after every download. Any file that no current image maps to, such as
                // an older version left after Updated changed, is deleted. GetFiles joins the
                // folder and name the same way Path.Combine does, so the set lookup matches.
                var allFiles = Directory.GetFiles(this.SponsorImagesFolder);
                foreach (var file in allFiles)
                {
                    if (validImagePaths.Contains(file)) { continue; }
                    File.Delete(file);
                }
            }
            catch (Exception e)
            {
                // A failure outside the per-image try, such as creating, listing or deleting, ends
                // the whole pass and is logged here.
                logger.LogError(e, "Error during sponsor images download.");
            }
        }

        private string GetImagePath(SponsorImage sponsorImage)
        {
            if (sponsorImage == null)
            {
                return null;
            }

            return Path.Combine(this.SponsorImagesFolder, Sponsors.GetImageName(sponsorImage));
        }

        /// <summary>
        /// Example: PortalId 7, Location "2_1", Name "logo" gives "7_2_1_logo_&lt;Updated&gt;.png".
        /// Splitting on invalid file-name characters and joining with "_" replaces each such
        /// character, so a "/" in Name becomes "_".
        /// </summary>
        private static string GetImageName(SponsorImage sponsorImage)
        {
            var str = $"{sponsorImage.PortalId}_{sponsorImage.Location}_{sponsorImage.Name}_{sponsorImage.Updated}";
            char[] invalid = System.IO.Path.GetInvalidFileNameChars();
            return string.Join("_", str.Split(invalid)) + ".png";
        }

        /// <summary>
        /// Returns null for a null image, a file not yet on disk, or an IOException while reading,
        /// which lets GetSponsors fall back to the global image; any other exception is rethrown.
        /// </summary>
        byte[] ReadBytes(SponsorImage sponsorImage)
        {
            if (sponsorImage == null)
            {
                return null;
            }
            if (!File.Exists(this.GetImagePath(sponsorImage)))
            {
                return null;
            }
            try
            {
                return File.ReadAllBytes(this.GetImagePath(sponsorImage));
            }
            catch (IOException)
            {
                return null;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Only builds the request; the caller sends it and waits for the result through
        /// GetHTTPResponseAsync. The file is saved under the same name that GetImagePath computes,
        /// and the empty callbacks leave completion handling to that await.
        /// </summary>
        private HTTPRequest DownloadFile(SponsorImage sponsorImage, int portalId)
        {
            return HTTPUtilities.CreateDownloadFileRequestFromUrl(
                $"{application.ServerURL}/files/fetch/organisations_{portalId}/{sponsorImage.Name}",
                Path.Combine(SponsorImagesFolder, Sponsors.GetImageName(sponsorImage)),
                (string destinationPath) => { },
                (int code, string message) => { },
                null
            );
        }
    }
}
