/*
 * Builds A4 PDF sheets with the sharpPDF library: a team lineup page, a package of scenes in a
 * full or compact layout, and a single drill in two layouts. Each public export creates a
 * pdfDocument and first calls initializeResources. That call registers fonts and images in the
 * document and stores their references in instance fields, which the private draw helpers then
 * read while placing text, images and lines at absolute point positions. Scene previews come from
 * the scene repository or from an archive on disk, and the sport's empty court image stands in for
 * any preview that cannot be read. After createPDF writes the file, a PdfCreated event is logged
 * with the export type.
 */
using TELTALIA.DataAccess;
using TELTALIA.Logging;
using TELTALIA.Models;
using TELTALIA.Utilities.Pdf;
using sharpPDF;
using sharpPDF.Collections;
using sharpPDF.Elements;
using sharpPDF.Enumerators;
using sharpPDF.Fonts;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Debug = UnityEngine.Debug;

namespace TELTALIA
{
    /// <summary>
    /// The image and font fields below are overwritten by every export's initializeResources call,
    /// so at any moment they describe only the document currently being built, and the draw helpers
    /// depend on that call having run for the same document.
    /// </summary>
    public class PdfService : IPdfService
    {
        #region Membervariables & Constructor

        /// <summary>
        /// Collaborators are injected through the constructor. The team repository supplies the
        /// lineup roster, the scene repository supplies preview images, user settings supply the
        /// language, date format and author name, and the application object supplies every font
        /// and image file path.
        /// </summary>
        private ITeamRepository _teamRepository;
        private ISceneRepository _sceneRespoitory;
        private IUserSettings _userSettings;
        private IHCVApplication _application;
        private GALLANIX.Localization.Localizator _localizator;
        /// <summary>
        /// Source of the club icon, which initializeResources converts into the logo drawn on every
        /// page type.
        /// </summary>
        private SynchronizedUserSettings _synchronizedUserSettings;
        /// <summary>
        /// Receives one PdfCreated event per export, and only after the file has been written.
        /// </summary>
        private readonly IEventLogger _eventLogger;

        /// <summary>
        /// Only stores the dependencies. No file is read and nothing is checked until an export
        /// method runs.
        /// </summary>
        public PdfService(ITeamRepository teamRepository, ISceneRepository sceneRepository, IUserSettings userSettings, IHCVApplication application, GALLANIX.Localization.Localizator localizator, SynchronizedUserSettings synchronizedUserSettings, IEventLogger eventLogger)
        {
            _teamRepository = teamRepository;
            _sceneRespoitory = sceneRepository;
            _application = application;
            _userSettings = userSettings;
            _localizator = localizator;
            _synchronizedUserSettings = synchronizedUserSettings;
            _eventLogger = eventLogger;
        }
        #endregion
        #region Generell Function

        /// <summary>
        /// Picks one of four font files. The Chinese set is used when the selected language is
        /// zh_CN and the standard set for every other language, each in a bold or regular variant.
        /// </summary>
        private string getFontPath(bool bold)
        {
            if (bold)
            {
                if (_userSettings.SelectedLanguageTag == GALLANIX.Localization.LanguageTag.zh_CN)
                {
                    return _application.PdfChineseFontBold;
                }
                else
                {
                    return _application.PdfStandardFontBold;
                }
            }
            else
            {
                if (_userSettings.SelectedLanguageTag == GALLANIX.Localization.LanguageTag.zh_CN)
                {
                    return _application.PdfChineseFont;
                }
                else
                {
                    return _application.PdfStandardFont;
                }
            }
        }

        #region Resources

        /// <summary>
        /// Raw bytes of the sport's empty court image, kept as bytes rather than as a reference
        /// because the exports register it several times under different names: once per failed
        /// preview, as drillPreview and as emptyRink.
        /// </summary>
        private byte[] emptySceneImage;
        private pdfImageReference emptySceneImageReference;

        /// <summary>
        /// Reference to the preview image registered by the two single drill exports under the name
        /// drillPreview.
        /// </summary>
        private pdfImageReference drillImageReference;

        /// <summary>
        /// Half court background behind every full-size formation and empty template. It is set
        /// only when initializeResources is called with halfcourtImageInit.
        /// </summary>
        private pdfImageReference halfCourtImageReference;
        /// <summary>
        /// Jersey icons for the line colors. Grey lines are drawn with the black jersey, since no
        /// grey jersey exists among these fields.
        /// </summary>
        private pdfImageReference jerseyBlackImageReference;
        private pdfImageReference jerseyWhiteImageReference;
        private pdfImageReference jerseyBlueImageReference;
        private pdfImageReference jerseyYellowImageReference;
        private pdfImageReference jerseyGreenImageReference;
        private pdfImageReference jerseyRedImageReference;


        /// <summary>
        /// Fonts registered as Font1 and Font2 in the current document. Every text call in this
        /// class uses one of them, and cropTextToSingleLine measures all text with fontNormal.
        /// </summary>
        private pdfAbstractFont fontNormal;
        private pdfAbstractFont fontBold;

        /// <summary>
        /// Club logo, or the default logo when no club icon is stored. It is registered on every
        /// initializeResources call, whatever the flags.
        /// </summary>
        private pdfImageReference logoImageReference;

        /// <summary>
        /// A4 portrait in PDF points, passed to addPage as height and then width. All coordinates
        /// below count from the page's bottom-left corner, with y growing upward.
        /// </summary>
        private const int pageHeight = 842;
        private const int pageWidth = 595;
        /// <summary>
        /// Left margin shared by logos, footers, preview images, scene blocks and dividing lines.
        /// </summary>
        private const float steg = 36.85f;

        /// <summary>
        /// Registers the resource groups selected by the flags in toThisPDF and stores their
        /// references in the fields; the logo is always added. It must run before any drawing,
        /// because the draw helpers read the fields directly. A missing half court, empty court,
        /// jersey or default logo file throws and aborts the export, which happens before any page
        /// exists.
        /// </summary>
        private void initializeResources(pdfDocument toThisPDF, bool font1, bool font2, bool halfcourtImageInit, bool emptyCourtImageInit, bool jerseys)
        {
            if (font1)
            {
                // Each font is embedded under a fixed name and immediately fetched back as a
                // reference object, which is what the text calls take.
                toThisPDF.addTrueTypeFont(getFontPath(false), "Font1");

                fontNormal = toThisPDF.getFontReference("Font1");
            }
            if (font2)
            {
                toThisPDF.addTrueTypeFont(getFontPath(true), "Font2");

                fontBold = toThisPDF.getFontReference("Font2");
            }

            if (halfcourtImageInit)
            {
                byte[] tmpHalfcourt;
                // The half court picture depends on the sport currently selected in
                // CreatorControl. Each supported sport checks that its file exists before reading
                // it, so a missing file gives a FileNotFoundException rather than a read error.
                switch (Singleton<CreatorControl>.Instance.SportSelected)
                {
                    case Sportmode.EISHOCKEY:
                        if (!File.Exists(_application.HalfCourtHockeyImagePath))
                            throw new FileNotFoundException("The empty scene image does not exist.");

                        tmpHalfcourt = File.ReadAllBytes(_application.HalfCourtHockeyImagePath);

                        toThisPDF.addImageReference(tmpHalfcourt, "HalfCourt");
                        break;

                    case Sportmode.INLINE:
                        if (!File.Exists(_application.HalfCourtInlineImagePath))
                            throw new FileNotFoundException("The empty scene image does not exist.");

                        tmpHalfcourt = File.ReadAllBytes(_application.HalfCourtInlineImagePath);

                        toThisPDF.addImageReference(tmpHalfcourt, "HalfCourt");
                        break;

                    case Sportmode.RINGETTE:
                        if (!File.Exists(_application.HalfCourtRingetteImagePath))
                            throw new FileNotFoundException("The empty scene image does not exist.");

                        tmpHalfcourt = File.ReadAllBytes(_application.HalfCourtRingetteImagePath);

                        toThisPDF.addImageReference(tmpHalfcourt, "HalfCourt");
                        break;
                    // Any sport without a case only logs a message, and no half court file is
                    // read.
                    default:
                        Debug.Log("Sport not yet implemented");
                        break;
                }

                halfCourtImageReference = toThisPDF.getImageReference("HalfCourt");
            }

            // The empty court is only read into emptySceneImage here, not registered, because the
            // callers add it to the document under their own image names.
            if (emptyCourtImageInit)
            {
                switch (Singleton<CreatorControl>.Instance.SportSelected)
                {
                    case Sportmode.EISHOCKEY:
                        if (!File.Exists(_application.EmptyCourtHockeyImagePath))
                            throw new FileNotFoundException("The empty scene image does not exist.");

                        emptySceneImage = File.ReadAllBytes(_application.EmptyCourtHockeyImagePath);

                        break;

                    case Sportmode.INLINE:
                        Debug.Log("hier inline");
                        if (!File.Exists(_application.EmptyCourtInlineImagePath))
                            throw new FileNotFoundException("The empty scene image does not exist.");

                        emptySceneImage = File.ReadAllBytes(_application.EmptyCourtInlineImagePath);

                        break;

                    case Sportmode.RINGETTE:
                        if (!File.Exists(_application.EmptyCourtRingetteImagePath))
                            throw new FileNotFoundException("The empty scene image does not exist.");

                        emptySceneImage = File.ReadAllBytes(_application.EmptyCourtRingetteImagePath);

                        break;
                    default:
                        Debug.Log("Sport not yet implemented");
                        break;
                }

                
            }

            // All six jersey files are checked and read before any of them is registered. A single
            // missing file therefore throws before the document gains any jersey image.
            if (jerseys)
            { 
                if (!File.Exists(_application.JerseyBlackImagePath))
                    throw new FileNotFoundException("JerseyBlack image does not exist.");

                byte[] tmpBlack = File.ReadAllBytes(_application.JerseyBlackImagePath);

                if (!File.Exists(_application.JerseyWhiteImagePath))
                    throw new FileNotFoundException("JerseyWhite image does not exist.");

                byte[] tmpWhite = File.ReadAllBytes(_application.JerseyWhiteImagePath);


                if (!File.Exists(_application.JerseyBlueImagePath))
                    throw new FileNotFoundException("JerseyBlue image does not exist.");

                byte[] tmpBlue = File.ReadAllBytes(_application.JerseyBlueImagePath);


                if (!File.Exists(_application.JerseyYellowImagePath))
                    throw new FileNotFoundException("JerseyYellow image does not exist.");

                byte[] tmpYellow = File.ReadAllBytes(_application.JerseyYellowImagePath);


                if (!File.Exists(_application.JerseyGreenImagePath))
                    throw new FileNotFoundException("JerseyGreen image does not exist.");

                byte[] tmpGreen = File.ReadAllBytes(_application.JerseyGreenImagePath);


                if (!File.Exists(_application.JerseyRedImagePath))
                    throw new FileNotFoundException("JerseyRed image does not exist.");

                byte[] tmpRed = File.ReadAllBytes(_application.JerseyRedImagePath);

                // Each jersey is registered under its color name, and the reference is read back
                // right away into its field.
                toThisPDF.addImageReference(tmpBlack, "jersey_black");
                jerseyBlackImageReference = toThisPDF.getImageReference("jersey_black");
                toThisPDF.addImageReference(tmpWhite, "jersey_white");
                jerseyWhiteImageReference = toThisPDF.getImageReference("jersey_white");
                toThisPDF.addImageReference(tmpBlue, "jersey_blue");
                jerseyBlueImageReference = toThisPDF.getImageReference("jersey_blue");
                toThisPDF.addImageReference(tmpYellow, "jersey_yellow");
                jerseyYellowImageReference = toThisPDF.getImageReference("jersey_yellow");
                toThisPDF.addImageReference(tmpGreen, "jersey_green");
                jerseyGreenImageReference = toThisPDF.getImageReference("jersey_green");
                toThisPDF.addImageReference(tmpRed, "jersey_red");
                jerseyRedImageReference = toThisPDF.getImageReference("jersey_red");
            }

            // The stored club icon is converted to JPEG bytes. A null result falls back to the
            // default logo file, which is the case after a fresh install with no saved icon.
            byte[] clubLogo = GALLANIX.UnityHelper.ConvertToJpgImage(_synchronizedUserSettings.ClubIcon);
            if (clubLogo == null) //There is no image saved when a fresh install is made
                clubLogo = File.ReadAllBytes(_application.TELTALIAPdfLogoPath);

            // Registered under the fixed name Logo, which every page type draws through
            // logoImageReference.
            toThisPDF.addImageReference(clubLogo, "Logo");
            logoImageReference = toThisPDF.getImageReference("Logo");
        }
        #endregion
        #endregion

        #region Lineup
        /// <summary>
        /// Writes a one-page team sheet: logo, today's date, team name, a 4 by 3 grid of twelve
        /// line slots and a roster of up to thirty players in three columns. It needs fonts, the
        /// half court and the jerseys, but not the empty court image.
        /// </summary>
        public void LineupToPdf(string filePath, Team team)
        {
            pdfDocument document = new pdfDocument("Lineup", "");

            initializeResources(document, true, true, true, false, true);

            List<Line> lines;
            // A team without a lineup gets an empty list, so all twelve slots draw the blank
            // template.
            if (team.Lineup == null)
                lines = new List<Line>();
            else
                lines = team.Lineup;

            // The single page receives everything below at absolute positions in points.
            pdfPage lineupPage = document.addPage(pageHeight, pageWidth);

            //Drawing the logo
            if (Singleton<CreatorControl>.Instance.GetLogoIsSquared())
            {
                // The logo fits a 104-point square at (45, 638). A square logo fills it. A wider
                // logo has its fourth size argument scaled by the ratio and is lifted by half of
                // the space saved. A taller logo has its fifth argument scaled and is shifted
                // right by half of the space saved. With a ratio of 0.5, the wider branch draws 52
                // points on the scaled side and moves it up 26.
                lineupPage.addImage(logoImageReference, 45f, 638f, 104f, 104f);
            }
            else if (Singleton<CreatorControl>.Instance.GetLogoIsWider())
            {
                lineupPage.addImage(logoImageReference, 45f, 638f + (104f - 104f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio()) / 2, 104f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio(), 104f);
            }
            else
            {
                lineupPage.addImage(logoImageReference, 45f + (104f - 104f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio()) / 2, 638f, 104f, 104f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio());
            }

            // The lineup always shows today's date in the user's format; unlike the other exports,
            // it has no date parameter.
            string strDate = System.DateTime.Now.ToString(_userSettings.DateFormat);
            lineupPage.addTextAlignedToRight(strDate, 559.3f, 806, fontNormal, 12);

            //Title
            string title = cropTextToSingleLine(team.Name.ToUpper(), 300, 15, predefinedAlignment.csCenter);
            // The upper-cased name is first cut to what fits on one 300-point line at size 15,
            // then drawn centered on x = 297.5, half the page width.
            lineupPage.addCenteredText(title, 297.5f, 790, fontBold, 16);

            //Website
            lineupPage.addText("www.drillsheets.example", 402, 24.1f, fontNormal, 12);

            //Lines
            float xPosition = steg;
            // Slot origins: x starts at the margin and steps by 133.8, and y starts at 447.3 and
            // drops 192.4 per row. That gives x = 36.85, 170.65, 304.45, 438.25 and y = 447.3,
            // 254.9, 62.5.
            float yPosition = 447.3f;

            for (int i = 0; i < 12; i++)
            {
                if (i % 4 == 0 && i != 0) //Jump into the second row after the fourth formation
                {
                    yPosition -= 192.4f;
                    xPosition = steg;
                }
                // Slots past the end of the lineup and lines flagged IsEmpty both get the blank
                // template. Lineups longer than twelve lines are cut off after the twelfth.
                if (i < lines.Count && !lines[i].IsEmpty)
                {
                    drawFormationBig(false, lineupPage, lines[i], xPosition, yPosition);
                }
                else
                {
                    drawEmptyFormationBig(lineupPage, xPosition, yPosition);
                }
                xPosition += 133.8f;
            }

            //Roster
            drawRosterBig(lineupPage, _teamRepository.GetAllPlayersInTeam(team).OrderBy(x => x.Number).ToList());

            // createPDF writes the file, so the event below is logged only if this call returns
            // without throwing.
            document.createPDF(filePath);

            LogPdfCreatedEvent("Lineup");
        }
        #endregion

        #region Package
        /// <summary>
        /// Convenience overload: the printed date is today's, and previews come from the scene
        /// repository.
        /// </summary>
        public void PackageToPdf(string filePath, Package package)
        {
            PackageToPdf(filePath, package, null, null);
        }

        /// <summary>
        /// Lays out a package as an optional team page followed by one page per three scenes. Each
        /// scene is drawn with its preview, number, name, time, description and keypoints. dateTime
        /// overrides the printed date, and archive, when given, supplies preview files instead of
        /// the repository.
        /// </summary>
        public void PackageToPdf(string filePath, Package package, System.DateTime? dateTime, HockeyArchive archive)
        {
            pdfDocument document = new pdfDocument("Package", "");

            initializeResources(document, true, true, true, true, true);

            // Three scenes per exercise page, rounded up: 7 scenes give 3 pages, 3 scenes give 1,
            // and 0 scenes give none.
            int numberOfExercisePages = UnityEngine.Mathf.CeilToInt((float)package.ScenesInPackage.Count / 3f);

            int numberOfPages;
            int firstExercisePageNumber;

            //Create author line (e.g. "Author: First Last")
            string author = _localizator.GetTranslationByKey("PDF_Author_Text") + ": " + _userSettings.FirstName + " " + _userSettings.LastName;

            string date;

            // A null dateTime prints today's date; either way the user's date format is applied.
            if (dateTime == null)
                date = System.DateTime.Now.ToString(_userSettings.DateFormat);
            else
                date = dateTime.Value.ToString(_userSettings.DateFormat);

            List<Line> lines;
            // A missing team and a team without a lineup both end up with an empty list.
            if (package.Team == null)
                lines = new List<Line>();
            else
                lines = package.Team.Lineup ?? new List<Line>();

            // Total minutes of all scenes, printed as the duration on the first exercise page.
            int packageTime = 0;
            foreach (SceneInPackage tr in package.ScenesInPackage)
            {
                packageTime += tr.Minutes;
            }

            // Only a package with a team gets the leading page with notes, lines and roster. That
            // page shifts every exercise page number up by one.
            if (package.Team != null)
            { 
                pdfPage firstPage = document.addPage(pageHeight, pageWidth);

                //Title
                firstPage.addCenteredText(package.Name.ToUpper(), 297.5f, 790f, this.fontBold, 16);

                //Date
                firstPage.addTextAlignedToRight(date, 559.3f, 806f, fontNormal, 12);

                //Layout/ Logo
                if (Singleton<CreatorControl>.Instance.GetLogoIsSquared())
                {
                    // Same fitting scheme as the lineup logo, but in a 95.1-point square at (38.6,
                    // 657.1).
                    firstPage.addImage(logoImageReference, 38.6f, 657.1f, 95.1f, 95.1f);
                }
                else if (Singleton<CreatorControl>.Instance.GetLogoIsWider())
                {
                    firstPage.addImage(logoImageReference, 38.6f, 657.1f + (95.1f - 95.1f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio()) / 2, 95.1f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio(), 95.1f);
                }
                else
                {
                    firstPage.addImage(logoImageReference, 38.6f + (95.1f - 95.1f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio()) / 2, 657.1f, 95.1f, 95.1f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio());
                }

                //Package-Notes
                firstPage.addText(_localizator.GetTranslationByKey("Player_Notes_Text") + ":", 145.5f, 732f, fontNormal, 10);
                // Three grey ruled lines, 22 points apart, under the notes label.
                firstPage.drawLine(145.5f, 710f, 559.3f, 710f, new pdfColor(160, 160, 160), 1);
                firstPage.drawLine(145.5f, 688f, 559.3f, 688f, new pdfColor(160, 160, 160), 1);
                firstPage.drawLine(145.5f, 666f, 559.3f, 666f, new pdfColor(160, 160, 160), 1);

                //Lines
                float xPosition = 143.1f;
                // A tighter grid than the lineup: x = 143.1, 250.1, 357.1, 464.1 and y = 454.3,
                // 261.8, 69.3, which leaves the left column free for the roster.
                float yPosition = 454.3f;

                for (int i = 0; i < 12; i++)
                {
                    if (i % 4 == 0 && i != 0) //Jump into the second row after the fourth formation
                    {
                        yPosition -= 192.5f;
                        xPosition = 143.1f;
                    }
                    // Missing and empty lines both draw the empty template. drawFormation gets
                    // false, so each filled line shows a jersey icon rather than a color word.
                    if (i >= lines.Count)
                    {
                        drawEmptyFormation(firstPage, xPosition, yPosition);
                    }
                    else
                    {
                        if (!lines[i].IsEmpty)
                        {
                            drawFormation(false, firstPage, lines[i], xPosition, yPosition);
                        }
                        else
                        {
                            drawEmptyFormation(firstPage, xPosition, yPosition);
                        }
                    }

                    xPosition += 107f;
                }


                //Roster
                drawRoster(firstPage, package.Team.Players.OrderBy(x => x.Number).ToList());

                //Footer
                numberOfPages = numberOfExercisePages + 1;
                // Example: 7 scenes with a team give 4 pages. The team page is 1/4 and the
                // exercise pages are 2/4 to 4/4.
                firstExercisePageNumber = 2;
                drawFooter(firstPage, 1, numberOfPages, author);
            }
            else
            {
                // Without a team, exercise pages are numbered from 1 and the page count equals the
                // exercise page count.
                numberOfPages = numberOfExercisePages;
                firstExercisePageNumber = 1;
            }
            //Exercise pages

            for (int j = 0; j < package.ScenesInPackage.Count; j++)
            {
                // Every scene's preview is registered as SceneImage plus its list index before any
                // exercise page is built. The page loop later fetches the images by that same
                // name.
                try
                {
                    byte[] preview = null;
                    // With an archive, the preview is read from the file path the archive gives
                    // for the scene; otherwise the repository returns the bytes or null.
                    if (archive == null)
                        preview = _sceneRespoitory.GetPreview(package.ScenesInPackage[j]);
                    else
                        preview = File.ReadAllBytes(archive.GetScenePreviewPath(package.ScenesInPackage[j]));

                    if (preview != null)
                    {
                        document.addImageReference(preview, "SceneImage" + j);
                    }
                    else
                    {
                        document.addImageReference(emptySceneImage, "SceneImage" + j);
                    }
                }
                catch
                {
                    // Any exception while reading, such as a missing archive file, is swallowed,
                    // and the empty court bytes are registered instead, just as for a null
                    // preview.
                    document.addImageReference(emptySceneImage, "SceneImage" + j);
                }
            }

            // Page i holds scenes 3i, 3i+1 and 3i+2 where they exist, so the last page may hold
            // only one or two.
            for (int i = 0; i < numberOfExercisePages; i++)
            {
                pdfPage exercisePage = document.addPage(pageHeight, pageWidth);

                //Date and title
                exercisePage.addTextAlignedToRight(date, 559.3f, 806f, fontNormal, 12);
                exercisePage.addCenteredText(package.Name.ToUpper(), 277.5f, 806, fontBold, 16);

                //Layout/ Logo
                if (Singleton<CreatorControl>.Instance.GetLogoIsSquared())
                {
                    // Same logo scheme again, in a 76-point square at the left margin, y = 723.
                    exercisePage.addImage(logoImageReference, steg, 723f, 76f, 76f);
                }
                else if (Singleton<CreatorControl>.Instance.GetLogoIsWider())
                {
                    exercisePage.addImage(logoImageReference, steg, 723f + (76f - 76f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio()) / 2, 76f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio(), 76f);
                }
                else
                {
                    exercisePage.addImage(logoImageReference, steg + (76f - 76f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio()) / 2, 723f, 76f, 76f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio());
                }

                // Only the first exercise page shows the package duration, description and
                // keypoints in two boxes; later pages get three ruled note lines instead.
                if (i == 0)
                {
                    //Duration, description and keypoints on first exercise page
                    drawPackageDurationDescriptionAndKeypointsOnExercisePages(exercisePage, packageTime, package.Description, package.Keypoints, new BoundingBox(124.7f, 707f, 253.2f, 95), new BoundingBox(392.9f, 707f, 166.4f, 95));
                }
                else
                {
                    //Package-Notes
                    exercisePage.addText(_localizator.GetTranslationByKey("Player_Notes_Text") + ":", 124.7f, 782f, fontNormal, 10);
                    exercisePage.drawLine(124.7f, 766, 559.3f, 766, new pdfColor(160, 160, 160), 1);
                    exercisePage.drawLine(124.7f, 750, 559.3f, 750, new pdfColor(160, 160, 160), 1);
                    exercisePage.drawLine(124.7f, 734, 559.3f, 734, new pdfColor(160, 160, 160), 1);
                }

                //Footer
                drawFooter(exercisePage, i + firstExercisePageNumber, numberOfPages, author);

                //Draw Exercises with Images

                //First Exercise/Image on Page
                if (3 * i < package.ScenesInPackage.Count)
                {
                    // The three slots sit 218 points apart at y = 489, 271 and 53, which matches
                    // the divider trainingTable draws 218 points above its y. The top scene gets a
                    // solid black divider, and the two lower ones a dashed grey divider.
                    int currentTraining = 3 * i;
                    SceneInPackage tr = package.ScenesInPackage[currentTraining];
                    // The aspect ratio is measured by reading the preview again, separately from
                    // the bytes registered above; a failed read measures the empty court image.
                    trainingTable(exercisePage, steg, 489, document.getImageReference("SceneImage" + currentTraining), tr, currentTraining, false, getRatioOfPreviewImage(package.ScenesInPackage[currentTraining], archive));
                }

                //Second Exercise/Image on Page
                if (3 * i + 1 < package.ScenesInPackage.Count)
                {
                    int currentTraining = 3 * i + 1;
                    SceneInPackage tr = package.ScenesInPackage[currentTraining];
                    trainingTable(exercisePage, steg, 271f, document.getImageReference("SceneImage" + currentTraining), tr, currentTraining, true, getRatioOfPreviewImage(package.ScenesInPackage[currentTraining], archive));
                }

                //Third Exercise/Image on Page
                if ((3 * i) + 2 < package.ScenesInPackage.Count)
                {
                    int currentTraining = (3 * i) + 2;
                    SceneInPackage tr = package.ScenesInPackage[currentTraining];
                    trainingTable(exercisePage, steg, 53f, document.getImageReference("SceneImage" + currentTraining), tr, currentTraining, true, getRatioOfPreviewImage(package.ScenesInPackage[currentTraining], archive));
                }

            }

            document.createPDF(filePath);

            LogPdfCreatedEvent("Package");
        }

        /// <summary>
        /// Compact package layout with no title page: eight scenes per page in a two-column,
        /// four-row grid. Every page repeats the header, the logo, up to eight team lines and three
        /// note lines. The half court image is not loaded, because compact formations draw only
        /// boxes and numbers.
        /// </summary>
        public void PackageToPdfCompact(string filePath, Package package, System.DateTime? dateTime, HockeyArchive archive)
        {
            pdfDocument document = new pdfDocument("Package", "");

            initializeResources(document, true, true, false, true, true);

            // Eight scenes per page, rounded up: 17 scenes give 3 pages, and 0 scenes give no page
            // at all.
            int numberOfExercisePages = (int)System.Math.Ceiling((double)(package.ScenesInPackage.Count / 8f));

            //Create author line (e.g. "Author: First Last")
            string author = _localizator.GetTranslationByKey("PDF_Author_Text") + ": " + _userSettings.FirstName + " " + _userSettings.LastName;

            string date;

            if (dateTime == null)
                date = System.DateTime.Now.ToString(_userSettings.DateFormat);
            else
                date = dateTime.Value.ToString(_userSettings.DateFormat);

            // Missing team or lineup becomes an empty list, which leaves the line area of each
            // page blank.
            List<Line> lines;
            if (package.Team == null)
                lines = new List<Line>();
            else
                lines = package.Team.Lineup ?? new List<Line>();

            int packageTime = 0;
            foreach (SceneInPackage tr in package.ScenesInPackage)
            {
                packageTime += tr.Minutes;
            }

            //Exercise pages

            //We do not use a title-page anymore

            for (int i = 1; i <= numberOfExercisePages; i++)
            {
                // Pages are numbered from 1 here, so i doubles as the footer page number, and (i -
                // 1) * 8 is the index of the page's first scene.
                pdfPage exercisePage = document.addPage(pageHeight, pageWidth);

                //Date and title
                exercisePage.addTextAlignedToRight(date, 559.3f, 806f, fontNormal, 12);
                exercisePage.addCenteredText(package.Name.ToUpper(), 297.5f, 806, fontBold, 12);

                //Layout/ Logo
                if (Singleton<CreatorControl>.Instance.GetLogoIsSquared())
                {
                    // Same logo scheme, in an 85.5-point square at the left margin, y = 690.24.
                    exercisePage.addImage(logoImageReference, steg, 690.24f, 85.5f, 85.5f);
                }
                else if (Singleton<CreatorControl>.Instance.GetLogoIsWider())
                {
                    exercisePage.addImage(logoImageReference, steg, 690.24f + (85.5f - 85.5f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio()) / 2, 85.5f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio(), 85.5f);
                }
                else
                {
                    exercisePage.addImage(logoImageReference, steg + (85.5f - 85.5f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio()) / 2, 690.24f, 85.5f, 85.5f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio());
                }
                //Footer
                drawFooter(exercisePage, i, numberOfExercisePages, author);

                //Lines
                float xPosition = 121.5f;
                // Up to eight lines in two rows of four. x steps by 109.5 from 121.5, plus 24 when
                // drawing, and the second row is 50.5 points lower, at 693.5.
                float yPosition = 744f;

                for (int j = 0; j < 8; j++)
                {
                    if (j % 4 == 0 && j != 0) //Jump into the second row after the fourth formation
                    {
                        yPosition -= 50.5f;
                        xPosition = 121.5f;
                    }
                    // Unlike the other layouts, missing lines leave their slots blank instead of
                    // drawing a template; the loop simply stops at the end of the lineup.
                    if (j >= lines.Count)
                        break;
                    drawFormationCompact(false, exercisePage, lines[j], xPosition + 24, yPosition);

                    xPosition += 109.5f;
                }

                //Package-Notes
                exercisePage.drawLine(145.5f, 694, 559.3f, 694, new pdfColor(160, 160, 160), 1);
                exercisePage.drawLine(145.5f, 678, 559.3f, 678, new pdfColor(160, 160, 160), 1);
                exercisePage.drawLine(145.5f, 662, 559.3f, 662, new pdfColor(160, 160, 160), 1);


                //Draw Scene Images

                //First all scenes in this page are filled with their respective Images
                //Number of scenes on this page depending on if last page
                int numberOfScenesInThisPage;
                // Example with 17 scenes: pages 1 and 2 hold 8 scenes each, and page 3 holds 17 -
                // 2 * 8 = 1.
                if (i < numberOfExercisePages)
                {
                    //Normally 8 scenes outside of the last page
                    numberOfScenesInThisPage = 8;
                }
                else
                {
                    //On the last page the remaining scenes are added
                    numberOfScenesInThisPage = package.ScenesInPackage.Count - (i - 1) * 8;
                }

                for (int j = 0; j < numberOfScenesInThisPage; j++)
                {
                    // Previews are registered page by page, only for that page's scenes, using the
                    // same SceneImage naming and the same fallback to the empty court bytes as the
                    // full layout.
                    int currentTraining = ((i - 1) * 8) + j;
                    try
                    {
                        byte[] preview = null;
                        if (archive == null)
                            preview = _sceneRespoitory.GetPreview(package.ScenesInPackage[currentTraining]);
                        else
                            preview = File.ReadAllBytes(archive.GetScenePreviewPath(package.ScenesInPackage[currentTraining]));

                        if (preview != null)
                        {
                            document.addImageReference(preview, "SceneImage" + currentTraining);
                        }
                        else
                        {
                            document.addImageReference(emptySceneImage, "SceneImage" + currentTraining);
                        }
                    }
                    catch
                    {
                        document.addImageReference(emptySceneImage, "SceneImage" + currentTraining);
                    }
                }

                //Draw exercises with image reference
                float xImagePosition = steg;
                // Scene grid: two columns at steg and steg + 275.9, and rows starting at y = 506
                // that drop 154 points each.
                float yImagePosition = 506f;

                for (int j = 0; j < numberOfScenesInThisPage; j++)
                {
                    int currentTraining = ((i - 1) * 8) + j;
                    // currentTraining is the index in the whole package. Each page starts at a
                    // multiple of 8, so the % 8 test skips the row jump for the page's first
                    // scene. Scenes at positions 2, 4 and 6 on the page move down, giving rows at
                    // y = 506, 352, 198 and 44.
                    if (currentTraining % 2 == 0 && currentTraining % 8 != 0) //Jump into the next row after every second scene
                    {
                        yImagePosition -= 154;
                        xImagePosition = steg;
                    }

                    // Each compact cell shows only the preview, number and name; time, description
                    // and keypoints are left out in this layout.
                    trainingTableCompact(exercisePage, xImagePosition, yImagePosition, document.getImageReference("SceneImage" + currentTraining), package.ScenesInPackage[currentTraining], currentTraining, false, getRatioOfPreviewImage(package.ScenesInPackage[currentTraining], archive));

                    xImagePosition += 275.9f;
                }
            }

            document.createPDF(filePath);

            LogPdfCreatedEvent("PackageCompact");
        }
        #endregion

        #region SingleDrill
        /// <summary>
        /// One-page drill sheet. The header has the logo and three info rows, followed by a large
        /// preview. Below that, description and keypoints are on the left, and ruled coach notes
        /// plus an empty court on the right. Besides the fonts, only the empty court image is
        /// loaded.
        /// </summary>
        public void SingleDrillToPdf(string filePath, Scene drill, System.DateTime? dateTime)
        {
            pdfDocument document = new pdfDocument("Drill", "");

            initializeResources(document, true, true, false, true, false);

            // Joins tags with a comma and a space, so the tags a, b and c become "a, b, c"; no
            // tags give an empty string.
            string tagList = "";
            for (int i = 0; i < drill.Tags.Count; i++)
            {
                tagList += drill.Tags[i];

                //Add divider between tags but not after the last one
                if (i < drill.Tags.Count - 1)
                    tagList += ", ";
            }

            string levelList = "";
            for (int i = 0; i < drill.Levels.Count; i++)
            {
                levelList += drill.Levels[i];

                //Add divider between levels but not after the last one
                if (i < drill.Levels.Count - 1)
                    levelList += ", ";
            }

            string date;

            if (dateTime == null)
                date = System.DateTime.Now.ToString(_userSettings.DateFormat);
            else
                date = dateTime.Value.ToString(_userSettings.DateFormat);

            //First Page
            pdfPage drillPage = document.addPage(pageHeight, pageWidth);
             
            //Date - top right corner
            drillPage.addTextAlignedToRight(date, 559.3f, 806f, fontNormal, 12);
            
            //Title eg. 7 on 6
            drillPage.addCenteredText(drill.Name.ToString(), 303.64f, 788, fontBold, 16);

            //Layout/ Logo, Players Count, Tags and Levels are next to each other in a logo, a 2x3 table and a preview image of the exercise
            if (Singleton<CreatorControl>.Instance.GetLogoIsSquared())
            {
                // Same logo scheme, in a 103-point square at (111.64, 669), left of the three info
                // rows.
                drillPage.addImage(logoImageReference, 111.64f, 669f, 103f, 103f); //Logo - Square
            }
            else if (Singleton<CreatorControl>.Instance.GetLogoIsWider())
            {
                drillPage.addImage(logoImageReference, 111.64f, 669f + (103f - 103f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio()) / 2, 103f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio(), 103f); //Logo - Wider
            }
            else
            {
                drillPage.addImage(logoImageReference, 111.64f + (103f - 103f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio()) / 2, 669f, 103f, 103f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio()); //Logo - Taller
            }

            //Player-count as 2x3 box element
            BoundingBox bb = new BoundingBox(303.64f, 748.5f, 255.66f, 21f);
            // Each info row draws a bold label 11 points below its box top and a value paragraph
            // starting at the same point. The value is capped by the last argument of
            // addParagraphWthMaxLineNumber: one line for players and levels, two for tags.
            drillPage.addText(_localizator.GetTranslationByKey("Min_Number_Of_Players_Text").ToUpper() + ":", bb.X, bb.Top - 11, fontBold, 10);
            // The player row shows three localized short role labels, then the offense, defense
            // and goalie counts; counts of 4, 2 and 1 appear as 4 / 2 / 1 after the labels.
            string playerNumbers = string.Copy(_localizator.GetTranslationByKey("Creator_Objects_Player_ShortOffensive").ToUpper() + " / " + _localizator.GetTranslationByKey("Creator_Objects_Player_ShortDefensive").ToUpper() + " / " + _localizator.GetTranslationByKey("Creator_Objects_Player_ShortGoalie").ToUpper() + " -  " + drill.Players.Offense + " / " + drill.Players.Defense + " / " + drill.Players.Goalie);
            // formatParagraph takes the text by ref, which C# allows only for a variable, hence
            // the local copy; the text is wrapped to the box width in the normal font.
            paragraphLineList playerNumberList = textAdapter.formatParagraph(ref playerNumbers, 10, fontNormal, (int)bb.width, 2, 11, sharpPDF.Enumerators.predefinedAlignment.csLeft);
            drillPage.addParagraphWthMaxLineNumber(playerNumberList, bb.X, bb.Top - 11, fontNormal, 9, 10, (int)bb.width, 1);

            //Levels as 2x3 box element
            bb = new BoundingBox(303.64f, 719, 255.66f, 21f);
            drillPage.addText(_localizator.GetTranslationByKey("Levels_Text").ToUpper() + ":", bb.X, bb.Top - 11, fontBold, 10);
            string levels = string.Copy(levelList);
            paragraphLineList levelsList = textAdapter.formatParagraph(ref levels, 10, fontNormal, (int)bb.width, 2, 11, sharpPDF.Enumerators.predefinedAlignment.csLeft);
            drillPage.addParagraphWthMaxLineNumber(levelsList, bb.X, bb.Top - 11, fontNormal, 9, 10, (int)bb.width, 1);

            //Tags as 2x3 box element
            bb = new BoundingBox(303.64f, 689f, 255.66f, 21f);
            drillPage.addText(_localizator.GetTranslationByKey("Tags_Text").ToUpper() + ":", bb.X, bb.Top - 11, fontBold, 10);
            // Tags are lower-cased, and this is the only info row allowed two lines.
            string tags = string.Copy(tagList.ToLower());
            paragraphLineList tmpTags = textAdapter.formatParagraph(ref tags, 10, fontNormal, (int)bb.width, 2, 11, sharpPDF.Enumerators.predefinedAlignment.csLeft);
            drillPage.addParagraphWthMaxLineNumber(tmpTags, bb.X, bb.Top - 11, fontNormal, 9, 10, (int)bb.width, 2);

            //Line
            drillPage.drawLine(steg, 652.1f, 558.15f, 652.1f, predefinedLineStyle.csNormal, new pdfColor(0, 0, 0), 1);

            //Preview
            byte[] preview = _sceneRespoitory.GetPreview(drill); 
            // A missing preview is replaced by the empty court image. Because posAndSize measures
            // only real preview bytes, the fallback fills the whole 521.3 by 263.755 area.
            document.addImageReference(preview ?? emptySceneImage, "drillPreview");
            drillImageReference = document.getImageReference("drillPreview");
            // A 3:1 preview keeps the full width of 521.3 and gets a height of about 173.77,
            // raised by (263.755 - 173.77) / 2, about 45, so that it stays vertically centered.
            float[] posAndSize = getPosAndSizeForPreviewImage(preview, steg, 365.805f, 263.755f, 521.3f);
            drillPage.addImage(drillImageReference, posAndSize[0], posAndSize[1], posAndSize[2], posAndSize[3]);

            //Line
            drillPage.drawLine(steg, 344.1f, 558.15f, 344.1f, predefinedLineStyle.csOutlinedBig, new pdfColor(160, 160, 160), 1);

            //Drill Body
            //Description&Keypoints
            drawExerciseDescriptionAndKeypointsLarge(drillPage, drill.Description, drill.Keypoints, new BoundingBox(steg, 36f, 255.64f, 289f));

            //CoachNotes - right side from Line
            drillPage.addText(_localizator.GetTranslationByKey("Player_Notes_Text").ToUpper() + ":", 303.64f, 314f, fontBold, 10);
            // Seven ruled lines for coach notes, 17 points apart, from y = 842 - 545 = 297 down to
            // y = 195.
            for (int i = 0; i < 7; i++)
            {

                drillPage.drawLine(303.64f, pageHeight - (545 + (i * 17)), 558.15f, pageHeight - (545 + (i * 17)), new pdfColor(160, 160, 160), 1);

            }

            //Ice Court - center right corner
            document.addImageReference(emptySceneImage, "emptyRink");
            // The same empty court bytes are registered a second time under emptyRink and drawn
            // 255.66 wide and 127.672 high beside the notes.
            emptySceneImageReference = document.getImageReference("emptyRink");
            drillPage.addImage(emptySceneImageReference, 303.64f, 49.049988f, 127.672f, 255.66f);


            // The drill footer has no page counter, and its author text is empty.
            drawSimpleFooter(drillPage, "");

            document.createPDF(filePath);

            LogPdfCreatedEvent("Drill");
        }

        /// <summary>
        /// Variant of the drill sheet that shows the preview and the empty court side by side at
        /// half size. This frees the lower page for longer text: description up to 40 lines on the
        /// left and keypoints up to 24 on the right, above the coach notes.
        /// </summary>
        public void SingleDrillToPdfLargeText(string filePath, Scene drill, System.DateTime? dateTime)
        {
            pdfDocument document = new pdfDocument("Drill", "");

            initializeResources(document, true, true, false, true, false);

            string tagList = "";
            for (int i = 0; i < drill.Tags.Count; i++)
            {
                tagList += drill.Tags[i];

                //Add divider between tags but not after the last one
                if (i < drill.Tags.Count - 1)
                    tagList += ", ";
            }

            string levelList = "";
            for (int i = 0; i < drill.Levels.Count; i++)
            {
                levelList += drill.Levels[i];

                //Add divider between levels but not after the last one
                if (i < drill.Levels.Count - 1)
                    levelList += ", ";
            }


            string date;

            if (dateTime == null)
                date = System.DateTime.Now.ToString(_userSettings.DateFormat);
            else
                date = dateTime.Value.ToString(_userSettings.DateFormat);


            //First Page
            pdfPage drillPage = document.addPage(pageHeight, pageWidth);

            //Date - top right corner
            drillPage.addTextAlignedToRight(date, 559.3f, 806f, fontNormal, 12);

            //Title eg. 7 on 6
            drillPage.addCenteredText(drill.Name.ToString(), 303.64f, 788, fontBold, 16);

            //Layout/ Logo, Players Count, Tags and Levels are next to each other in a logo, a 2x3 table and a preview image of the exercise
            if (Singleton<CreatorControl>.Instance.GetLogoIsSquared())
            {
                drillPage.addImage(logoImageReference, 111.64f, 669f, 103f, 103f); //Logo - Square
            }
            else if (Singleton<CreatorControl>.Instance.GetLogoIsWider())
            {
                drillPage.addImage(logoImageReference, 111.64f, 669f + (103f - 103f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio()) / 2, 103f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio(), 103f); //Logo - Wider
            }
            else
            {
                drillPage.addImage(logoImageReference, 111.64f + (103f - 103f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio()) / 2, 669f, 103f, 103f * Singleton<CreatorControl>.Instance.GetCalculatedLogoRatio());
            }

            //Player-count as 2x3 box element
            BoundingBox bb = new BoundingBox(303.64f, 748.5f, 255.66f, 21f);
            drillPage.addText(_localizator.GetTranslationByKey("Min_Number_Of_Players_Text").ToUpper() + ":", bb.X, bb.Top - 11, fontBold, 10);
            string playerNumbers = string.Copy(_localizator.GetTranslationByKey("Creator_Objects_Player_ShortOffensive").ToUpper() + " / " + _localizator.GetTranslationByKey("Creator_Objects_Player_ShortDefensive").ToUpper() + " / " + _localizator.GetTranslationByKey("Creator_Objects_Player_ShortGoalie").ToUpper() + " -  " + drill.Players.Offense + " / " + drill.Players.Defense + " / " + drill.Players.Goalie);
            paragraphLineList playerNumberList = textAdapter.formatParagraph(ref playerNumbers, 10, fontNormal, (int)bb.width, 2, 11, sharpPDF.Enumerators.predefinedAlignment.csLeft);
            drillPage.addParagraphWthMaxLineNumber(playerNumberList, bb.X, bb.Top - 11, fontNormal, 9, 10, (int)bb.width, 1);

            //Levels as 2x3 box element
            bb = new BoundingBox(303.64f, 719, 255.66f, 21f);
            drillPage.addText(_localizator.GetTranslationByKey("Levels_Text").ToUpper() + ":", bb.X, bb.Top - 11, fontBold, 10);
            string levels = string.Copy(levelList);
            paragraphLineList levelsList = textAdapter.formatParagraph(ref levels, 10, fontNormal, (int)bb.width, 2, 11, sharpPDF.Enumerators.predefinedAlignment.csLeft);
            drillPage.addParagraphWthMaxLineNumber(levelsList, bb.X, bb.Top - 11, fontNormal, 9, 10, (int)bb.width, 1);

            //Tags as 2x3 box element
            bb = new BoundingBox(303.64f, 689f, 255.66f, 21f);
            drillPage.addText(_localizator.GetTranslationByKey("Tags_Text").ToUpper() + ":", bb.X, bb.Top - 11, fontBold, 10);
            string tags = string.Copy(tagList.ToLower());
            paragraphLineList tmpTags = textAdapter.formatParagraph(ref tags, 10, fontNormal, (int)bb.width, 2, 11, sharpPDF.Enumerators.predefinedAlignment.csLeft);
            drillPage.addParagraphWthMaxLineNumber(tmpTags, bb.X, bb.Top - 11, fontNormal, 9, 10, (int)bb.width, 2);

            //Line
            drillPage.drawLine(steg, 652.1f, 558.15f, 652.1f, predefinedLineStyle.csNormal, new pdfColor(0, 0, 0), 1);

            //Preview
            byte[] preview = _sceneRespoitory.GetPreview(drill);
            document.addImageReference(preview ?? emptySceneImage, "drillPreview");
            drillImageReference = document.getImageReference("drillPreview");
            // Both images get a box 255.66 wide and 127.672 high at y = 505.7, the preview at the
            // left margin and the empty court at x = 303.64.
            float[] posAndSize = getPosAndSizeForPreviewImage(preview, steg, 505.7f, 127.672f, 255.66f);
            drillPage.addImage(drillImageReference, posAndSize[0], posAndSize[1], posAndSize[2], posAndSize[3]);

            //Ice Court - center right corner
            document.addImageReference(emptySceneImage, "emptyRink");
            emptySceneImageReference = document.getImageReference("emptyRink");
            drillPage.addImage(emptySceneImageReference, 303.64f, 505.7f, 127.672f, 255.66f);

            //Line
            drillPage.drawLine(steg, 488.9f, 558.15f, 488.9f, predefinedLineStyle.csOutlinedBig, new pdfColor(160, 160, 160), 1);

            //Drill Body
            //Description&Keypoints
            bb = new BoundingBox(36f, 472.3f, 255.66f, 21f);
            // Labels and paragraphs start 26 points below the box top (11 + 11 + 4), the same
            // offset the package exercise pages use under their duration line.
            drillPage.addText(_localizator.GetTranslationByKey("PDF_Description_Text").ToUpper() + ":", bb.X, bb.Top - 11 - 11 - 4, fontBold, 10);
            string description = string.Copy(drill.Description);
            // The description may take 40 wrapped lines and the keypoints 24;
            // addParagraphWthMaxLineNumber draws no more lines than that.
            paragraphLineList descriptionList = textAdapter.formatParagraph(ref description, 10, fontNormal, (int)bb.width, 40, 11, sharpPDF.Enumerators.predefinedAlignment.csLeft);
            drillPage.addParagraphWthMaxLineNumber(descriptionList, bb.X, bb.Top - 11 - 11 - 4, fontNormal, 9, 10, (int)bb.width, 40);

            bb = new BoundingBox(303.64f, 472.3f, 255.66f, 21f);
            drillPage.addText(_localizator.GetTranslationByKey("PDF_Keypoints_Text").ToUpper() + ":", bb.X, bb.Top - 11 - 11 - 4, fontBold, 10);
            string keypoints = string.Copy(drill.Keypoints);
            paragraphLineList keypointsList = textAdapter.formatParagraph(ref keypoints, 10, fontNormal, (int)bb.width, 24, 11, sharpPDF.Enumerators.predefinedAlignment.csLeft);
            drillPage.addParagraphWthMaxLineNumber(keypointsList, bb.X, bb.Top - 11 - 11 - 4, fontNormal, 9, 10, (int)bb.width, 24);

            //CoachNotes - right side from Line
            drillPage.addText(_localizator.GetTranslationByKey("Player_Notes_Text").ToUpper() + ":", 303.64f, 176.90002f, fontBold, 10);
            // The notes loop starts at i = 1, so the lines run from 842 - (665.1 + 17) = 159.9
            // down to 57.9 for i = 7, below the notes label at 176.9.
            for (int i = 1; i <= 7; i++)
            {

                drillPage.drawLine(303.64f, pageHeight - (545 + 120.1f + (i * 17)), 558.15f, pageHeight - (545 + 120.1f + (i * 17)), new pdfColor(160, 160, 160), 1);

            }

            drawSimpleFooter(drillPage, "");

            document.createPDF(filePath);

            // Both drill layouts log the same type, Drill.
            LogPdfCreatedEvent("Drill");
        }
        #endregion

        #region Services and Helpers
        /// <summary>
        /// Records which kind of export finished. Every export calls it right after createPDF has
        /// returned.
        /// </summary>
        private void LogPdfCreatedEvent(string type)
        {
            _eventLogger.Log("PdfCreated", "Type", type);
        }

        /// <summary>
        /// Footer row at y = 24.1: author text at the left margin, the page number as
        /// pageNumber/numberOfPages centered on half the page width, and fixed website text at x =
        /// 402.
        /// </summary>
        private void drawFooter(pdfPage page, int pageNumber, int numbeerOfPages, string autohor)
        {
            page.addCenteredText(pageNumber.ToString() + "/" + numbeerOfPages.ToString(), 297.5f, 24.1f, fontNormal, 11);

            page.addText("www.drillsheets.example", 402, 24.1f, fontNormal, 12);

            page.addText(autohor, steg, 24.1f, fontNormal, 12);
        }

        /// <summary>
        /// Same footer without the page counter, used by the single-page drill sheets.
        /// </summary>
        private void drawSimpleFooter(pdfPage page, string autohor)
        {
            page.addText("www.drillsheets.example", 402, 24.1f, fontNormal, 12);

            page.addText(autohor, steg, 24.1f, fontNormal, 12);
        }

        /// <summary>
        /// Draws one scene block, 218 points tall. The preview is fitted into a 342.7 by 171.035
        /// area on the left, and the time, description and keypoints go in a 168.228-wide column on
        /// the right. A full-width divider runs on top. The bold number is shifted left by half the
        /// name's width and the name right by half the number's width, so the pair sits centered
        /// over the image.
        /// </summary>
        private void trainingTable(pdfPage page, float x, float y, pdfImageReference sceneImageReference, SceneInPackage tr, int trainingNumber, bool drawDashedLine, float imageRatio = 2f)
        {
            //Image Side Size
            float imageLongSide = 342.7f;
            float imageShortSide = 171.035f;

            float XImagePosition = x;
            float YImagePosition = y + 14.175f;

            float normalLongSide = 342.7f;
            float normalShortSide = 171.035f;

            float XTextPosition = x + normalLongSide + 14.175f;
            float YTextPosition = y + 14.175f;
            float widthText = 168.228f;
            float heightText = 176f;
            BoundingBox bb = new BoundingBox() { x = XTextPosition, y = YTextPosition, width = widthText, height = heightText };

            //A little complicated figuring out this part for the Aspect algorithm
            if (imageRatio > 2f)
            //This draws images with higher aspectratio on 2:1 on the left side without any stretching
            {
                // imageRatio is width divided by height. A ratio above 2:1 keeps the full width
                // and centers vertically: 2.5 gives a height of 342.7 / 2.5 = 137.08, raised by
                // 16.98. A ratio up to 2:1 keeps the full height and centers horizontally: 1.5
                // gives a width of 256.55, shifted right by 43.07.
                imageLongSide = normalLongSide;
                imageShortSide = normalLongSide / imageRatio;
                YImagePosition += (normalShortSide - imageShortSide) / 2;
            }
            if (imageRatio <= 2f)
            //This draws images with lower or equal aspectratio on 2:1 on the left side without any stretching
            {
                imageLongSide = normalShortSide * imageRatio;
                imageShortSide = normalShortSide;
                XImagePosition += (normalLongSide - imageLongSide) / 2;
            }

            //Image
            page.addImage(sceneImageReference, XImagePosition, YImagePosition, imageShortSide, imageLongSide);

            //Drill Number
            page.addCenteredText((trainingNumber + 1).ToString() + ".  ", XImagePosition + (imageLongSide / 2) - (fontNormal.getWordWidth(tr.Name.ToUpper(), 10) / 2), y + 194.375f, fontBold, 10);

            //Drill Name
            page.addCenteredText(tr.Name.ToUpper(), XImagePosition + (imageLongSide / 2) + (fontBold.getWordWidth((trainingNumber + 1).ToString() + ".  ", 10) / 2), y + 194.375f, fontNormal, 10);

            //Time
            page.addText(_localizator.GetTranslationByKey("PDF_Time_Text").ToUpper() + ":", x + 342.7f + 14.175f, y + 194.375f, fontBold, 10);
            // The minutes value starts right after the bold Time label plus a space, measured with
            // getWordWidth at size 10.
            page.addText(tr.Minutes + " min.", x + 342.7f + 14.175f + fontBold.getWordWidth(_localizator.GetTranslationByKey("PDF_Time_Text").ToUpper() + ": ", 10), y + 194.375f, fontNormal, 9);

            //Description&Keypoints
            drawExerciseDescriptionAndKeypoints(page, tr.Description, tr.Keypoints, bb);

            //dashed line https://sourceforge.net/p/sharppdf/code/ci/default/tree/, look for predefinedLineStyle
            if (drawDashedLine)
            {
                // The divider lies 218 points above y, exactly on the y of the block above, so
                // stacked blocks share their separating line.
                page.drawLine(x, y + 218, x + 521.64f, y + 218, predefinedLineStyle.csOutlinedBig, new pdfColor(160, 160, 160), 1);
            }
            else
            {
                page.drawLine(x, y + 218, x + 521.64f, y + 218, predefinedLineStyle.csNormal, new pdfColor(0, 0, 0), 1);
            }

        }

        /// <summary>
        /// Compact scene cell: the preview is fitted into 246.7 by 124 using the same 2:1 rule as
        /// trainingTable, and the number and name are centered 5 points above the image area with
        /// the same pairing offsets.
        /// </summary>
        private void trainingTableCompact(pdfPage page, float x, float y, pdfImageReference sceneImageReference, SceneInPackage tr, int trainingNumber, bool drawDashedLine, float imageRatio = 2f)
        {
            //Image Side Size
            float imageLongSide = 246.7f;
            float imageShortSide = 124f;

            float XImagePosition = x;
            float YImagePosition = y;

            //Normal
            float normalLongSide = 246.7f;
            float normalShortSide = 124f;

            //A little complicated figuring out this part for the Aspect algorithm
            if (imageRatio > 2f)
            //This draws images with higher aspectratio on 2:1 on the left side without any stretching
            {
                // A square preview, with ratio 1, becomes 124 by 124 and moves right by (246.7 -
                // 124) / 2 = 61.35.
                imageLongSide = normalLongSide;
                imageShortSide = normalLongSide / imageRatio;
                YImagePosition += (normalShortSide - imageShortSide) / 2;
            }
            if (imageRatio <= 2f)
            //This draws images with lower or equal aspectratio on 2:1 on the left side without any stretching
            {
                imageLongSide = normalShortSide * imageRatio;
                imageShortSide = normalShortSide;
                XImagePosition += (normalLongSide - imageLongSide) / 2;
            }

            //Image
            page.addImage(sceneImageReference, XImagePosition, YImagePosition, imageShortSide, imageLongSide);

            //Drill Number
            page.addCenteredText((trainingNumber + 1).ToString() + ".  ", XImagePosition + (imageLongSide / 2) - (fontNormal.getWordWidth(tr.Name.ToUpper(), 10) / 2), y + 124 + 5, fontBold, 10);
            //Drill Name
            page.addCenteredText(tr.Name.ToUpper(), XImagePosition + (imageLongSide / 2) + (fontBold.getWordWidth((trainingNumber + 1).ToString() + ".  ", 10) / 2), y + 124 + 5, fontNormal, 10);

        }

        /// <summary>
        /// Returns width divided by height of a scene's preview, read from the archive file when
        /// one is given and from the repository otherwise. A failed read or a null preview measures
        /// the empty court image instead. A preview of 800 by 400 pixels gives 2.
        /// </summary>
        private float getRatioOfPreviewImage(Scene scene, HockeyArchive archive)
        {
            byte[] preview = null;
            try
            {
                if (archive != null)
                {
                    preview = File.ReadAllBytes(archive.GetScenePreviewPath(scene));
                }

                else
                    preview = _sceneRespoitory.GetPreview(scene);
            }
            catch
            {
                preview = null;
            }
            if (preview == null)
                preview = emptySceneImage;

            // GetJpegImageSize parses the bytes as JPEG data, so both the previews and the
            // fallback image are read as JPEG.
            Size previewSize = JPEGUtils.GetJpegImageSize(preview);

            return (float)previewSize.w / (float)previewSize.h;
        }

        /// <summary>
        /// Fits JPEG bytes into a box of maxWidth by maxHeight at (x, y) without stretching. It
        /// returns x, y, height and width in the order the addImage calls in this class pass them.
        /// Null bytes return the whole box unchanged.
        /// </summary>
        private float[] getPosAndSizeForPreviewImage(byte[] par, float x, float y, float maxHeight, float maxWidth)
        {
            if (par != null)
            {
                //Image Side Size

                float imageLongSide = maxWidth;
                float imageShortSide = maxHeight;

                float XImagePosition = x;
                float YImagePosition = y;

                float normalLongSide = maxWidth;
                float normalShortSide = maxHeight;

                Size previewSize = JPEGUtils.GetJpegImageSize(par);
                float imageRatio = (float)previewSize.w / (float)previewSize.h;

                //A little complicated figuring out this part for the Aspect algorithm
                if (imageRatio > 2f)
                //This draws images with higher aspectratio on 2:1 on the left side without any stretching
                {
                    imageLongSide = normalLongSide;
                    imageShortSide = normalLongSide / imageRatio;
                    YImagePosition += (normalShortSide - imageShortSide) / 2;
                }
                if (imageRatio <= 2f)
                //This draws images with lower or equal aspectratio on 2:1 on the left side without any stretching
                {
                    // In the large-text drill box, 255.66 by 127.672, a preview with ratio 1.5
                    // gets width 191.51 and moves right by 32.08.
                    imageLongSide = normalShortSide * imageRatio;
                    imageShortSide = normalShortSide;
                    XImagePosition += (normalLongSide - imageLongSide) / 2;
                }
                return new float[] { XImagePosition, YImagePosition, imageShortSide, imageLongSide };
            }
            else
            {
                return new float[] { x, y, maxHeight, maxWidth };
            }
        }

        /// <summary>
        /// Fits description and keypoints into a budget of 15 lines, 10 points each, inside bb;
        /// both are wrapped to bb.width at size 9. Five cases decide which text gets cut:
        /// everything fits; a description of up to 12 lines stays whole while the keypoints get 3
        /// lines; otherwise the description is cut to 14, 13 or 12 lines when the keypoints need 1,
        /// 2 or more lines.
        /// </summary>
        private void drawExerciseDescriptionAndKeypoints(pdfPage page, string description, string keypoints, BoundingBox bb)
        {
            int totalNumberOfLines = 15;
            float keypointsBoxYPosition = 0f;

            string descriptionStr = string.Copy(description);
            string keypointsStr = string.Copy(keypoints);

            paragraphLineList descriptionList = textAdapter.formatParagraph(ref descriptionStr, 9, fontNormal, (int)bb.width, 0, 10, sharpPDF.Enumerators.predefinedAlignment.csLeft);
            paragraphLineList keypointLine = textAdapter.formatParagraph(ref keypointsStr, 9, fontNormal, (int)bb.width, 0, 10, sharpPDF.Enumerators.predefinedAlignment.csLeft);

            // Example: 8 description lines and 5 keypoint lines make 13, so both are drawn in
            // full.
            if (descriptionList.Count + keypointLine.Count <= totalNumberOfLines) //Case 1
            {
                page.addParagraph(_localizator.GetTranslationByKey("PDF_Description_Text").ToUpper() + ":", bb.X, bb.Top, fontBold, 10, 11, (int)bb.width);
                page.addParagraph(description, bb.X, bb.Top - 11f, fontNormal, 9, 10, (int)bb.width);

                // The keypoints heading goes below the description: 10 points per description
                // line, 11 for the description heading and a 4-point gap. With 8 lines, that is 95
                // points below bb.Top.
                keypointsBoxYPosition = bb.Top - (descriptionList.Count * 10) - 11 - 4;

                page.addParagraph(_localizator.GetTranslationByKey("PDF_Keypoints_Text").ToUpper() + ":", bb.X, keypointsBoxYPosition, fontBold, 10, 11, (int)bb.width);
                page.addParagraph(keypoints, bb.X, keypointsBoxYPosition - 11f, fontNormal, 9, 10, (int)bb.width);
            }
            else if (descriptionList.Count <= totalNumberOfLines - 3) //Case 2
            {
                page.addParagraph(_localizator.GetTranslationByKey("PDF_Description_Text").ToUpper() + ":", bb.X, bb.Top, fontBold, 10, 11, (int)bb.width);
                page.addParagraph(description, bb.X, bb.Top - 11f, fontNormal, 9, 10, (int)bb.width);

                keypointsBoxYPosition = bb.Top - (descriptionList.Count * 10) - 11 - 4;

                page.addParagraph(_localizator.GetTranslationByKey("PDF_Keypoints_Text").ToUpper() + ":", bb.X, keypointsBoxYPosition, fontBold, 10, 11, (int)bb.width);
                // Example for case 2: 10 description lines plus 9 keypoint lines exceed 15, but
                // the description fits in 12 lines, so the keypoints are cut to 3.
                page.addParagraphWthMaxLineNumber(keypointLine, bb.X, keypointsBoxYPosition - 11f, fontNormal, 9, 10, (int)bb.width, 3);
            }
            else if (keypointLine.Count == 1) //Case 3
            {
                page.addParagraph(_localizator.GetTranslationByKey("PDF_Description_Text").ToUpper() + ":", bb.X, bb.Top, fontBold, 10, 11, (int)bb.width);

                page.addParagraphWthMaxLineNumber(descriptionList, bb.X, bb.Top - 11f, fontNormal, 9, 10, (int)bb.width, totalNumberOfLines - 1);

                // The description is capped at 14 lines, so the keypoints heading is fixed 140 +
                // 15 = 155 points below bb.Top.
                keypointsBoxYPosition = bb.Top - ((totalNumberOfLines - 1) * 10) - 11 - 4;

                page.addParagraph(_localizator.GetTranslationByKey("PDF_Keypoints_Text").ToUpper() + ":", bb.X, keypointsBoxYPosition, fontBold, 10, 11, (int)bb.width);
                page.addParagraph(keypoints, bb.X, keypointsBoxYPosition - 11f, fontNormal, 9, 10, (int)bb.width);
            }
            else if (keypointLine.Count == 2) //Case 4
            {
                page.addParagraph(_localizator.GetTranslationByKey("PDF_Description_Text").ToUpper() + ":", bb.X, bb.Top, fontBold, 10, 11, (int)bb.width);

                page.addParagraphWthMaxLineNumber(descriptionList, bb.X, bb.Top - 11f, fontNormal, 9, 10, (int)bb.width, totalNumberOfLines - 2);

                keypointsBoxYPosition = bb.Top - ((totalNumberOfLines - 2) * 10) - 11 - 4;

                page.addParagraph(_localizator.GetTranslationByKey("PDF_Keypoints_Text").ToUpper() + ":", bb.X, keypointsBoxYPosition, fontBold, 10, 11, (int)bb.width);
                page.addParagraph(keypoints, bb.X, keypointsBoxYPosition - 11f, fontNormal, 9, 10, (int)bb.width);
            }
            else //Case 5
            {
                // Also reached when the keypoints are empty and the description exceeds 12 lines.
                // The description is cut to 12 lines, the keypoints heading sits 135 points below
                // the top, and the keypoints get at most 3 lines.
                page.addParagraph(_localizator.GetTranslationByKey("PDF_Description_Text").ToUpper() + ":", bb.X, bb.Top, fontBold, 10, 11, (int)bb.width);

                page.addParagraphWthMaxLineNumber(descriptionList, bb.X, bb.Top - 11f, fontNormal, 9, 10, (int)bb.width, totalNumberOfLines - 3);

                keypointsBoxYPosition = bb.Top - ((totalNumberOfLines - 3) * 10) - 11 - 4;

                page.addParagraph(_localizator.GetTranslationByKey("PDF_Keypoints_Text").ToUpper() + ":", bb.X, keypointsBoxYPosition, fontBold, 10, 11, (int)bb.width);
                page.addParagraphWthMaxLineNumber(keypointLine, bb.X, keypointsBoxYPosition - 11f, fontNormal, 9, 10, (int)bb.width, 3);
            }
        }

        /// <summary>
        /// Same five-case scheme with a 30-line budget. Both texts are drawn whole up to 30 lines
        /// in total. The description stays whole up to 27 lines, with the keypoints cut to 3.
        /// Otherwise the description is cut to 29, 28 or 27 lines.
        /// </summary>
        private void drawExerciseDescriptionAndKeypointsLarge(pdfPage page, string description, string keypoints, BoundingBox bb)
        {
            int totalNumberOfLines = 30;
            float keypointsBoxYPosition = 0f;

            string descriptionStr = string.Copy(description);
            string keypointsStr = string.Copy(keypoints);

            paragraphLineList descriptionList = textAdapter.formatParagraph(ref descriptionStr, 9, fontNormal, (int)bb.width, 0, 10, sharpPDF.Enumerators.predefinedAlignment.csLeft);
            paragraphLineList keypointLine = textAdapter.formatParagraph(ref keypointsStr, 9, fontNormal, (int)bb.width, 0, 10, sharpPDF.Enumerators.predefinedAlignment.csLeft);

            if (descriptionList.Count + keypointLine.Count <= totalNumberOfLines) //Case 1
            {
                page.addParagraph(_localizator.GetTranslationByKey("PDF_Description_Text").ToUpper() + ":", bb.X, bb.Top, fontBold, 10, 11, (int)bb.width);
                page.addParagraph(description, bb.X, bb.Top - 11f, fontNormal, 9, 10, (int)bb.width);

                // With 20 description lines, the keypoints heading lands 200 + 15 = 215 points
                // below bb.Top.
                keypointsBoxYPosition = bb.Top - (descriptionList.Count * 10) - 11 - 4;

                page.addParagraph(_localizator.GetTranslationByKey("PDF_Keypoints_Text").ToUpper() + ":", bb.X, keypointsBoxYPosition, fontBold, 10, 11, (int)bb.width);
                page.addParagraph(keypoints, bb.X, keypointsBoxYPosition - 11f, fontNormal, 9, 10, (int)bb.width);
            }
            else if (descriptionList.Count <= totalNumberOfLines - 3) //Case 2
            {
                page.addParagraph(_localizator.GetTranslationByKey("PDF_Description_Text").ToUpper() + ":", bb.X, bb.Top, fontBold, 10, 11, (int)bb.width);
                page.addParagraph(description, bb.X, bb.Top - 11f, fontNormal, 9, 10, (int)bb.width);

                keypointsBoxYPosition = bb.Top - (descriptionList.Count * 10) - 11 - 4;

                page.addParagraph(_localizator.GetTranslationByKey("PDF_Keypoints_Text").ToUpper() + ":", bb.X, keypointsBoxYPosition, fontBold, 10, 11, (int)bb.width);
                page.addParagraphWthMaxLineNumber(keypointLine, bb.X, keypointsBoxYPosition - 11f, fontNormal, 9, 10, (int)bb.width, 3);
            }
            else if (keypointLine.Count == 1) //Case 3
            {
                page.addParagraph(_localizator.GetTranslationByKey("PDF_Description_Text").ToUpper() + ":", bb.X, bb.Top, fontBold, 10, 11, (int)bb.width);

                page.addParagraphWthMaxLineNumber(descriptionList, bb.X, bb.Top - 11f, fontNormal, 9, 10, (int)bb.width, totalNumberOfLines - 1);

                keypointsBoxYPosition = bb.Top - ((totalNumberOfLines - 1) * 10) - 11 - 4;

                page.addParagraph(_localizator.GetTranslationByKey("PDF_Keypoints_Text").ToUpper() + ":", bb.X, keypointsBoxYPosition, fontBold, 10, 11, (int)bb.width);
                page.addParagraph(keypoints, bb.X, keypointsBoxYPosition - 11f, fontNormal, 9, 10, (int)bb.width);
            }
            else if (keypointLine.Count == 2) //Case 4
            {
                page.addParagraph(_localizator.GetTranslationByKey("PDF_Description_Text").ToUpper() + ":", bb.X, bb.Top, fontBold, 10, 11, (int)bb.width);

                page.addParagraphWthMaxLineNumber(descriptionList, bb.X, bb.Top - 11f, fontNormal, 9, 10, (int)bb.width, totalNumberOfLines - 2);

                keypointsBoxYPosition = bb.Top - ((totalNumberOfLines - 2) * 10) - 11 - 4;

                page.addParagraph(_localizator.GetTranslationByKey("PDF_Keypoints_Text").ToUpper() + ":", bb.X, keypointsBoxYPosition, fontBold, 10, 11, (int)bb.width);
                page.addParagraph(keypoints, bb.X, keypointsBoxYPosition - 11f, fontNormal, 9, 10, (int)bb.width);
            }
            else //Case 5
            {
                page.addParagraph(_localizator.GetTranslationByKey("PDF_Description_Text").ToUpper() + ":", bb.X, bb.Top, fontBold, 10, 11, (int)bb.width);

                page.addParagraphWthMaxLineNumber(descriptionList, bb.X, bb.Top - 11f, fontNormal, 9, 10, (int)bb.width, totalNumberOfLines - 3);

                keypointsBoxYPosition = bb.Top - ((totalNumberOfLines - 3) * 10) - 11 - 4;

                page.addParagraph(_localizator.GetTranslationByKey("PDF_Keypoints_Text").ToUpper() + ":", bb.X, keypointsBoxYPosition, fontBold, 10, 11, (int)bb.width);
                page.addParagraphWthMaxLineNumber(keypointLine, bb.X, keypointsBoxYPosition - 11f, fontNormal, 9, 10, (int)bb.width, 3);
            }
        }

        /// <summary>
        /// Builds a single text block: the duration, then the description and keypoints with their
        /// localized headings, separated by blank lines. A 12-line budget decides which parts are
        /// included. The block is then rewrapped at size 10 and printed line by line with addText.
        /// In cases 4 and 5, the description is rebuilt from its wrapped lines by getSubText and
        /// loses its heading.
        /// </summary>
        private void drawPackageDurationDescriptionAndKeypointsOnFirstPage(pdfBasePage page, int time, string description, string keypoints, BoundingBox bb)
        {
            int totalNumberOfLines = 12;

            string descriptionWithDesTex = _localizator.GetTranslationByKey("PDF_Description_Text").ToUpper() + ":\n" + description;
            string keypointsWithDesTex = _localizator.GetTranslationByKey("PDF_Keypoints_Text").ToUpper() + ":\n" + keypoints;

            string descriptionStr = string.Copy(description);
            string keypointsStr = string.Copy(keypoints);

            paragraphLineList descriptionList = textAdapter.formatParagraph(ref descriptionStr, 10, fontNormal, (int)bb.width, 0, 11, sharpPDF.Enumerators.predefinedAlignment.csLeft);
            paragraphLineList keypointLine = textAdapter.formatParagraph(ref keypointsStr, 10, fontNormal, (int)bb.width, 0, 11, sharpPDF.Enumerators.predefinedAlignment.csLeft);

            // The localized minutes text is a format string whose placeholder receives the total
            // minutes.
            string text = _localizator.GetTranslationByKey("PDF_Duration_Text").ToUpper() + ": " + string.Format(_localizator.GetTranslationByKey("PDF_Duration_In_Minutes"), time) + "\n\n";

            // Cases 1 and 2 keep both parts, case 3 keeps only the description, and cases 4 and 5
            // put the joined description lines before the keypoints.
            if (descriptionList.Count + keypointLine.Count <= totalNumberOfLines - 4) //Case 1
            {
                text += descriptionWithDesTex + "\n\n" + keypointsWithDesTex;
            }
            else if (descriptionList.Count <= totalNumberOfLines - 7) //Case 2
            {
                text += descriptionWithDesTex + "\n\n" + keypointsWithDesTex;
            }
            else if (keypointLine.Count == 1) //Case 3
            {
                text += descriptionWithDesTex;
            }
            else if (keypointLine.Count == 2) //Case 4
            {
                string descriptionsubstr = getSubText(descriptionList, totalNumberOfLines - 6);
                text += descriptionsubstr + "\n\n" + keypointsWithDesTex;
            }
            else //Case 5
            {
                string descriptionsubstr = getSubText(descriptionList, totalNumberOfLines - 7);
                text += descriptionsubstr + "\n\n" + keypointsWithDesTex;
            }

            string textStr = string.Copy(text);
            paragraphLineList textList = textAdapter.formatParagraph(ref textStr, 10, fontNormal, (int)bb.width, 0, 11, sharpPDF.Enumerators.predefinedAlignment.csLeft);

            if (textList.Count > totalNumberOfLines)
            {
                addText(page, textList, bb.X, bb.Top - 11, 10, 11);
            }
            else
            {
                addText(page, textList, bb.X, bb.Top - 11, 10, 11);
            }
        }

        /// <summary>
        /// The left box shows a bold duration label followed by the minutes, then the description;
        /// the right box shows the keypoints. Each text is wrapped to its own box width and capped
        /// at 5 lines, and null texts become empty strings.
        /// </summary>
        private void drawPackageDurationDescriptionAndKeypointsOnExercisePages(pdfBasePage page, int time, string description, string keypoints, BoundingBox bbLeft, BoundingBox bbRight)
        {
            int numberOfLines = 5;

            string descriptionStr = string.Copy(description == null ? "" : description);
            string keypointsStr = string.Copy(keypoints == null ? "" : keypoints);

            paragraphLineList descriptionList = textAdapter.formatParagraph(ref descriptionStr, 10, fontNormal, (int)bbLeft.width, 0, 11, sharpPDF.Enumerators.predefinedAlignment.csLeft);
            paragraphLineList keypointList = textAdapter.formatParagraph(ref keypointsStr, 10, fontNormal, (int)bbRight.width, 0, 11, sharpPDF.Enumerators.predefinedAlignment.csLeft);

            //First line with time
            page.addText(_localizator.GetTranslationByKey("PDF_Duration_Text").ToUpper() + ":", bbLeft.X, bbLeft.Top - 11, fontBold, 10);
            // The minutes start after the label's width plus a space, measured in the bold font at
            // size 10.
            page.addText(time + " min.", bbLeft.X + fontBold.getWordWidth(_localizator.GetTranslationByKey("PDF_Duration_Text").ToUpper() + ": ", 10), bbLeft.Top - 11, fontNormal, 9);

            //Description on the left

            page.addText(_localizator.GetTranslationByKey("PDF_Description_Text").ToUpper() + ":", bbLeft.X, bbLeft.Top - 11 - 11 - 4, fontBold, 10);
            // Both heading and paragraph start 26 points below the box top (11 + 11 + 4), one line
            // below the duration.
            page.addParagraphWthMaxLineNumber(descriptionList, bbLeft.X, bbLeft.Top - 11 - 11 - 4, fontNormal, 9, 10, (int)bbLeft.width, numberOfLines);
            //Keypoints on the right side
            page.addText(_localizator.GetTranslationByKey("PDF_Keypoints_Text").ToUpper() + ":", bbRight.X, bbRight.Top - 11 - 11 - 4, fontBold, 10);
            page.addParagraphWthMaxLineNumber(keypointList, bbRight.X, bbRight.Top - 11 - 11 - 4, fontNormal, 9, 10, (int)bbRight.width, numberOfLines);
        }

        /// <summary>
        /// Draws a player marker: a circle of radius 7 centered 8 points right of and 7 points
        /// above (x, y), drawn with black and white colors, with the number in bold size 8 placed
        /// near its center.
        /// </summary>
        private void drawPlayer(pdfPage page, int playerNumber, float x, float y)
        {
            page.drawCircle(x + 8, y + 7, 7, new pdfColor(0, 0, 0), new pdfColor(255, 255, 255));
            page.addCenteredText(playerNumber.ToString(), x + 8f, y + 4.598255f, fontBold, 8, new pdfColor(0, 0, 0));
        }

        /// <summary>
        /// Draws one line in the compact grid. The label is the name with a color word in
        /// black-and-white mode, otherwise a jersey icon and the name. Below it are six boxes, 14.3
        /// by 11, arranged from bottom to top as goalie, two defenders and three forwards. A null
        /// line draws nothing.
        /// </summary>
        private void drawFormationCompact(bool blackAndWhite, pdfPage page, Line line, float xPosition, float yPosition)
        {
            if (line != null)
            {
                string lineName = "";

                if (line.Name != null)
                {
                    lineName = line.Name.ToUpper();
                }

                //Line settings
                string lineColor = "";
                if (blackAndWhite)
                {
                    // Colors without a case here add no word, leaving only the name.
                    switch (line.Color)
                    {
                        case LineColor.Blue:
                            lineColor += " " + _localizator.GetTranslationByKey("PDF_Blue_Color_Text");
                            break;
                        case LineColor.Green:
                            lineColor += " " + _localizator.GetTranslationByKey("PDF_Green_Color_Text");
                            break;
                        case LineColor.Grey:
                            lineColor += " " + _localizator.GetTranslationByKey("PDF_Grey_Color_Text");
                            break;
                        case LineColor.Red:
                            lineColor += " " + _localizator.GetTranslationByKey("PDF_Red_Color_Text");
                            break;
                        case LineColor.Yellow:
                            lineColor += " " + _localizator.GetTranslationByKey("PDF_Yellow_Color_Text");
                            break;
                        case LineColor.White:
                            lineColor += " " + _localizator.GetTranslationByKey("PDF_White_Color_Text");
                            break;
                    }
                    // The name is cropped to one line, 50 points wide at size 8.
                    string titleLineOne = cropTextToSingleLine(lineName, 50, 8, predefinedAlignment.csCenter);
                    page.addCenteredText(titleLineOne, xPosition + 10f, yPosition + 37.3f, fontNormal, 8);
                    page.addCenteredText(lineColor, xPosition + 10f, yPosition + 27.3f, fontNormal, 8);
                }
                else
                {
                    //Jersey of same color
                    switch (line.Color)
                    {
                        // Grey lines use the black jersey; any color without a case draws no icon.
                        case LineColor.Blue:
                            page.addImage(jerseyBlueImageReference, xPosition + 4.5f, yPosition + 17.3f, 22f, 22f);
                            break;
                        case LineColor.Green:
                            page.addImage(jerseyGreenImageReference, xPosition + 4.5f, yPosition + 17.3f, 22f, 22f);
                            break;
                        case LineColor.Grey:
                            page.addImage(jerseyBlackImageReference, xPosition + 4.5f, yPosition + 17.3f, 22f, 22f);
                            break;
                        case LineColor.Red:
                            page.addImage(jerseyRedImageReference, xPosition + 4.5f, yPosition + 17.3f, 22f, 22f);
                            break;
                        case LineColor.Yellow:
                            page.addImage(jerseyYellowImageReference, xPosition + 4.5f, yPosition + 17.3f, 22f, 22f);
                            break;
                        case LineColor.White:
                            page.addImage(jerseyWhiteImageReference, xPosition + 4.5f, yPosition + 17.3f, 22f, 22f);
                            break;
                    }
                    string titleLineOne = cropTextToSingleLine(lineName, 50, 8, predefinedAlignment.csCenter);
                    page.addCenteredText(titleLineOne, xPosition + 14f, yPosition + 42.2f, fontNormal, 8);
                }

                //Goalie
                drawRectangleNew(page, xPosition + 57.1f, yPosition + 18.3f, 14.3f, 11, 1f);
                // The boxes are always drawn, and drawPlayerCompact leaves a box empty when its
                // position has no player.
                drawPlayerCompact(page, line.Goaltender, xPosition + 57.1f, yPosition + 20.2f);
                //Defence
                drawRectangleNew(page, xPosition + 49.95f, yPosition + 29.3f, 14.3f, 11, 1f);
                drawPlayerCompact(page, line.LeftDefender, xPosition + 49.6f, yPosition + 31.1f);
                drawRectangleNew(page, xPosition + 64.25f, yPosition + 29.3f, 14.3f, 11, 1f);
                drawPlayerCompact(page, line.RightDefender, xPosition + 64.25f, yPosition + 31.1f);

                //Forwards
                drawRectangleNew(page, xPosition + 42.8f, yPosition + 40.3f, 14.3f, 11, 1f);
                drawPlayerCompact(page, line.LeftWing, xPosition + 42.6f, yPosition + 42.2f);
                drawRectangleNew(page, xPosition + 57.1f, yPosition + 40.3f, 14.3f, 11, 1f);
                drawPlayerCompact(page, line.Center, xPosition + 57f, yPosition + 42.2f);
                drawRectangleNew(page, xPosition + 71.4f, yPosition + 40.3f, 14.3f, 11, 1f);
                drawPlayerCompact(page, line.RightWing, xPosition + 71.2f, yPosition + 42.2f);
            }
        }

        /// <summary>
        /// Centers the number 7.3 points right of the given x, about the middle of the 14.3-wide
        /// box.
        /// </summary>
        private void drawPlayerCompact(pdfBasePage page, Player player, float xPosition, float yPosition)
        {
            if (player != null)
            {
                page.addCenteredText(player.Number.ToString(), xPosition + 7.3f, yPosition + 0.7f, fontNormal, 8);
            }
        }

        /// <summary>
        /// Draws one line on the half court image, 97 wide and 95 high. The label is either the
        /// name with a color word centered above the court, or a jersey icon with the name beside
        /// it. Player circles follow for each assigned position.
        /// </summary>
        private void drawFormation(bool textForColor, pdfPage page, Line line, float xPosition, float yPosition)
        {
            if (line != null)
            {
                //Line settings
                string lineName = "";

                if (line.Name != null)
                {
                    lineName = line.Name.ToUpper();
                }

                if (textForColor)
                {
                    switch (line.Color)
                    {
                        case LineColor.Blue:
                            lineName += " " + _localizator.GetTranslationByKey("PDF_Blue_Color_Text");
                            break;
                        case LineColor.Green:
                            lineName += " " + _localizator.GetTranslationByKey("PDF_Green_Color_Text");
                            break;
                        case LineColor.Grey:
                            lineName += " " + _localizator.GetTranslationByKey("PDF_Grey_Color_Text");
                            break;
                        case LineColor.Red:
                            lineName += " " + _localizator.GetTranslationByKey("PDF_Red_Color_Text");
                            break;
                        case LineColor.Yellow:
                            lineName += " " + _localizator.GetTranslationByKey("PDF_Yellow_Color_Text");
                            break;
                        case LineColor.White:
                            lineName += " " + _localizator.GetTranslationByKey("PDF_White_Color_Text");
                            break;
                    }

                    //Line Name
                    string lineNameOneLine = cropTextToSingleLine(lineName, 100, 10, predefinedAlignment.csCenter);
                    //All in 1 line over the whole width of the lineup image
                    page.addCenteredText(lineNameOneLine, xPosition + 47.5f, yPosition + 114, fontNormal, 10);
                    //Half court image
                    page.addImage(halfCourtImageReference, xPosition, yPosition, 95, 97);
                }

                else
                {
                    //Jersey Of same Color
                    switch (line.Color)
                    {
                        case LineColor.Blue:
                            page.addImage(jerseyBlueImageReference, xPosition, yPosition + 102, 22, 22);
                            break;
                        case LineColor.Green:
                            page.addImage(jerseyGreenImageReference, xPosition, yPosition + 102, 22, 22);
                            break;
                        case LineColor.Grey:
                            page.addImage(jerseyBlackImageReference, xPosition, yPosition + 102, 22, 22);
                            break;
                        case LineColor.Red:
                            page.addImage(jerseyRedImageReference, xPosition, yPosition + 102, 22, 22);
                            break;
                        case LineColor.Yellow:
                            page.addImage(jerseyYellowImageReference, xPosition, yPosition + 102, 22, 22);
                            break;
                        case LineColor.White:
                            page.addImage(jerseyWhiteImageReference, xPosition, yPosition + 102, 22, 22);
                            break;
                    }
                    //Line Name
                    string lineNameOneLine = cropTextToSingleLine(lineName, 123, 10, predefinedAlignment.csLeft);
                    page.addText(lineNameOneLine, xPosition + 23f, yPosition + 114.6f, fontNormal, 10);
                    //Half court image
                    page.addImage(halfCourtImageReference, xPosition, yPosition, 95, 97);
                }

                //Goalie
                if (line.Goaltender != null)
                {
                    // Circle rows sit at 25 for the goalie, 54 for the defenders and 79 for the
                    // forwards, measured from the court's bottom edge, so forwards appear at the
                    // top.
                    drawPlayer(page, line.Goaltender.Number, xPosition + 40.5f, yPosition + 25f);
                }

                //Left Defence
                if (line.LeftDefender != null)
                {
                    drawPlayer(page, line.LeftDefender.Number, xPosition + 23.5f, yPosition + 54f);
                }
                //Right Defence
                if (line.RightDefender != null)
                {
                    drawPlayer(page, line.RightDefender.Number, xPosition + 57.5f, yPosition + 54f);
                }

                //Left Forward
                if (line.LeftWing != null)
                {
                    drawPlayer(page, line.LeftWing.Number, xPosition + 9.1f, yPosition + 79f);
                }

                //Center Forward
                if (line.Center != null)
                {
                    drawPlayer(page, line.Center.Number, xPosition + 40.5f, yPosition + 79f);
                }

                //Right Forward
                if (line.RightWing != null)
                {
                    drawPlayer(page, line.RightWing.Number, xPosition + 72f, yPosition + 79f);
                }
            }
        }

        /// <summary>
        /// Larger version for the lineup sheet: court 123.6 wide and 124 high, 25-point jersey,
        /// size-13 name and the same six circles spread wider.
        /// </summary>
        private void drawFormationBig(bool textForColor, pdfPage page, Line line, float xPosition, float yPosition)
        {
            if (line != null)
            {
                //Line settings
                string lineName = line.Name != null ? line.Name.ToUpper() : "";

                if (textForColor)
                {
                    switch (line.Color)
                    {
                        case LineColor.Blue:
                            lineName += " " + _localizator.GetTranslationByKey("PDF_Blue_Color_Text");
                            break;
                        case LineColor.Green:
                            lineName += " " + _localizator.GetTranslationByKey("PDF_Green_Color_Text");
                            break;
                        case LineColor.Grey:
                            lineName += " " + _localizator.GetTranslationByKey("PDF_Grey_Color_Text");
                            break;
                        case LineColor.Red:
                            lineName += " " + _localizator.GetTranslationByKey("PDF_Red_Color_Text");
                            break;
                        case LineColor.Yellow:
                            lineName += " " + _localizator.GetTranslationByKey("PDF_Yellow_Color_Text");
                            break;
                        case LineColor.White:
                            lineName += " " + _localizator.GetTranslationByKey("PDF_White_Color_Text");
                            break;
                    }

                    //Line Name
                    string lineNameOneLine = cropTextToSingleLine(lineName, 123, 13, predefinedAlignment.csCenter);
                    //All in 1 line over the whole width of the lineup image
                    page.addCenteredText(lineNameOneLine, xPosition + 61.8f, yPosition + 132, fontNormal, 13);
                    //Half court image
                    page.addImage(halfCourtImageReference, xPosition, yPosition, 123.6f, 124f);
                }

                else
                {
                    //Jersey Of same Color
                    switch (line.Color)
                    {
                        case LineColor.Blue:
                            page.addImage(jerseyBlueImageReference, xPosition, yPosition + 132f, 25f, 25f);
                            break;
                        case LineColor.Green:
                            page.addImage(jerseyGreenImageReference, xPosition, yPosition + 132f, 25f, 25f);
                            break;
                        case LineColor.Grey:
                            page.addImage(jerseyBlackImageReference, xPosition, yPosition + 132f, 25f, 25f);
                            break;
                        case LineColor.Red:
                            page.addImage(jerseyRedImageReference, xPosition, yPosition + 132f, 25f, 25f);
                            break;
                        case LineColor.Yellow:
                            page.addImage(jerseyYellowImageReference, xPosition, yPosition + 132f, 25f, 25f);
                            break;
                        case LineColor.White:
                            page.addImage(jerseyWhiteImageReference, xPosition, yPosition + 132f, 25f, 25f);
                            break;
                    }
                    //Line Name
                    string lineNameOneLine = cropTextToSingleLine(lineName, 123, 13, predefinedAlignment.csLeft);
                    //All in 1 line over the whole width of the lineup image
                    page.addText(lineNameOneLine, xPosition + 27f, yPosition + 146, fontNormal, 13);
                    //Half court image
                    page.addImage(halfCourtImageReference, xPosition, yPosition, 123.6f, 124f);
                }

                //Goalie
                if (line.Goaltender != null)
                {
                    // Circle rows sit at 32.9, 68.2 and 106.6 above the court's bottom edge, and
                    // the columns are 16 to 32 points apart.
                    drawPlayer(page, line.Goaltender.Number, xPosition + 54.0f, yPosition + 32.9f);
                }

                //Left Defence
                if (line.LeftDefender != null)
                {
                    drawPlayer(page, line.LeftDefender.Number, xPosition + 37.5f, yPosition + 68.2f);
                }
                //Right Defence
                if (line.RightDefender != null)
                {
                    drawPlayer(page, line.RightDefender.Number, xPosition + 70.5f, yPosition + 68.2f);
                }

                //Left Forward
                if (line.LeftWing != null)
                {
                    drawPlayer(page, line.LeftWing.Number, xPosition + 22.0f, yPosition + 106.6f);
                }

                //Center Forward
                if (line.Center != null)
                {
                    drawPlayer(page, line.Center.Number, xPosition + 54.0f, yPosition + 106.6f);
                }

                //Right Forward
                if (line.RightWing != null)
                {
                    drawPlayer(page, line.RightWing.Number, xPosition + 86.0f, yPosition + 106.6f);
                }
            }
        }

        /// <summary>
        /// Blank template for a missing or empty line: an underscore label, the half court and six
        /// outlined boxes, 30.9 by 15.5, at the player positions.
        /// </summary>
        private void drawEmptyFormation(pdfPage page, float xPosition, float yPosition)
        {
            //All in 1 line over the whole width of the lineup image
            page.addCenteredText("______", xPosition + 47.5f, yPosition + 114, fontNormal, 10);
            //Standard Half Ice Rink Image
            page.addImage(halfCourtImageReference, xPosition, yPosition, 97, 95);

            //Goalie
            drawRectangleNew(page, xPosition + 31.5f, yPosition + 19.8f, 30.9f, 15.5f, 1f);

            //Left Defence
            drawRectangleNew(page, xPosition + 17.5f, yPosition + 49.3f, 30.9f, 15.5f, 1f);
            //Right Defence
            drawRectangleNew(page, xPosition + 48.8f, yPosition + 49.3f, 30.9f, 15.5f, 1f);

            //Left Forward
            drawRectangleNew(page, xPosition + 1.2f, yPosition + 80.3f, 30.9f, 15.5f, 1f);
            //Center Forward
            drawRectangleNew(page, xPosition + 32.3f, yPosition + 80.3f, 30.9f, 15.5f, 1f);
            //Right Forward
            drawRectangleNew(page, xPosition + 63.6f, yPosition + 80.3f, 30.4f, 15.5f, 1f);
        }

        /// <summary>
        /// Big blank template for the lineup sheet: underscore marks replace the boxes at each of
        /// the six player positions.
        /// </summary>
        private void drawEmptyFormationBig(pdfPage page, float xPosition, float yPosition)
        {
            //All in 1 line over the whole width of the lineup image
            page.addCenteredText("________", xPosition + 61.8f, yPosition + 132, fontNormal, 13);
            //Standard Half Ice Rink Image
            page.addImage(halfCourtImageReference, xPosition, yPosition, 125.2f, 123.6f);

            //Goalie
            page.addCenteredText("____", xPosition + 61.8f, yPosition + 30, fontNormal, 13);
            //Left Defence
            page.addCenteredText("____", xPosition + 43.1f, yPosition + 71, fontNormal, 13);
            //Right Defence
            page.addCenteredText("____", xPosition + 82.5f, yPosition + 71, fontNormal, 13);
            //Left Forward
            page.addCenteredText("____", xPosition + 21.2f, yPosition + 104, fontNormal, 13);
            //Center Forward
            page.addCenteredText("____", xPosition + 61.9f, yPosition + 104, fontNormal, 13);
            //Right Forward
            page.addCenteredText("____", xPosition + 102.2f, yPosition + 104, fontNormal, 13);
        }

        /// <summary>
        /// Lists players one per 11-point line under a Roster label at y = 556, starting at 534.
        /// Each row shows the number in bold, then " - " and the name cropped to 100 points.
        /// </summary>
        private void drawRoster(pdfPage page, List<Player> players)
        {
            string playerInformation = "";
            int lineheight = 11;
            int offset = 10;
            float yRosterPosition = 556f;
            page.addText(_localizator.GetTranslationByKey("PDF_Roster_Text") + ":", 38.6f, yRosterPosition, fontNormal, 10);
            yRosterPosition -= 2 * lineheight;

            foreach (Player player in players)
            {
                playerInformation = cropTextToSingleLine(player.FirstName + " " + player.LastName, 100, 10, predefinedAlignment.csLeft);
                if (player.Number > 9)
                {
                    page.addText(player.Number.ToString(), 38.6f, yRosterPosition, fontBold, 10);
                    page.addText(" - " + playerInformation, 38.6f + fontBold.getWordWidth(player.Number.ToString(), 10), yRosterPosition, fontNormal, 10);
                }
                else
                {
                    // Numbers of 9 and below, including 0, move 10 * 550 / 1000 = 5.5 points
                    // right, so they end nearer to where two-digit numbers end.
                    float offsetupdate = offset * 550f / 1000f;
                    page.addText(player.Number.ToString(), 38.6f + offsetupdate, yRosterPosition, fontBold, 10);
                    page.addText(" - " + playerInformation, 38.6f + offsetupdate + fontBold.getWordWidth(player.Number.ToString(), 10), yRosterPosition, fontNormal, 10);
                }
                yRosterPosition -= lineheight;
            }
        }

        /// <summary>
        /// Wraps the text with the normal font to the given width and size and returns only the
        /// first wrapped line, or an empty string when wrapping yields no lines.
        /// </summary>
        private string cropTextToSingleLine(string text, int width, int fontSize, predefinedAlignment alignment = predefinedAlignment.csLeft)
        {
            string text_copy = string.Copy(text);
            paragraphLineList textsList = textAdapter.formatParagraph(ref text_copy, fontSize, fontNormal, width, 0, fontSize, predefinedAlignment.csLeft);

            if (textsList.Count > 0)
                return textsList[0].StrLine;
            return "";
        }

        /// <summary>
        /// Fills three roster columns of ten players each, in list order, at x = 169.8, 303.6 and
        /// 437.5; players after the thirtieth are not drawn. The Roster heading appears only in the
        /// first column.
        /// </summary>
        private void drawRosterBig(pdfPage page, List<Player> players)
        {
            string playerInformation = "";
            int lineheight = 11;
            int roster = 10;
            BoundingBox rosterBox1 = new BoundingBox(169.8f, 638.7f, 121.8f, 141.8f);
            BoundingBox rosterBox2 = new BoundingBox(303.6f, 638.7f, 121.8f, 141.8f);
            BoundingBox rosterBox3 = new BoundingBox(437.5f, 638.7f, 121.8f, 141.8f);

            displayInlineText(page, _localizator.GetTranslationByKey("PDF_Roster_Text").ToUpper() + ":", roster, rosterBox1, lineheight);

            //At most 30 players fit into the three roster boxes
            for (int i = 0; i < (players.Count < 10 ? players.Count : 10); i++)
            {
                var player = players[i];
                playerInformation = player.Number + " - " + player.FirstName + " " + player.LastName;
                if (player.Number > 9)
                {
                    // Shrinking the box height moves the baseline that displayInlineText computes
                    // downward. Row i lands (i % 10 + 3) * 11 points below the box's upper edge,
                    // so player 0 is 33 points down, one blank line under the heading at 11.
                    BoundingBox box = rosterBox1.NewHeight(rosterBox1.height - ((i % 10 + 2) * lineheight));
                    displayInlineText(page, playerInformation, roster, box, lineheight);
                }
                else
                {
                    float offsetupdate = roster * 550f / 1000f;
                    BoundingBox box = new BoundingBox(rosterBox1.x + offsetupdate, rosterBox1.y, rosterBox1.width, rosterBox1.height - ((i % 10 + 2) * lineheight));
                    displayInlineText(page, playerInformation, roster, box, lineheight);
                }
            }
            // Players 10 to 19 reuse the same rows in the second column, because the row comes
            // from i % 10.
            for (int i = 10; i < (players.Count < 20 ? players.Count : 20); i++)
            {
                var player = players[i];
                playerInformation = player.Number + " - " + player.FirstName + " " + player.LastName;
                if (player.Number > 9)
                {
                    BoundingBox box = rosterBox2.NewHeight(rosterBox2.height - ((i % 10 + 2) * lineheight));
                    displayInlineText(page, playerInformation, roster, box, lineheight);
                }
                else
                {
                    float offsetupdate = roster * 550f / 1000f;
                    BoundingBox box = new BoundingBox(rosterBox2.x + offsetupdate, rosterBox2.y, rosterBox2.width, rosterBox2.height - ((i % 10 + 2) * lineheight));
                    displayInlineText(page, playerInformation, roster, box, lineheight);
                }
            }
            for (int i = 20; i < (players.Count < 30 ? players.Count : 30); i++)
            {
                var player = players[i];
                playerInformation = player.Number + " - " + player.FirstName + " " + player.LastName;
                if (player.Number > 9)
                {
                    BoundingBox box = rosterBox3.NewHeight(rosterBox3.height - ((i % 10 + 2) * lineheight));
                    displayInlineText(page, playerInformation, roster, box, lineheight);
                }
                else
                {
                    float offsetupdate = roster * 550f / 1000f;
                    BoundingBox box = new BoundingBox(rosterBox3.x + offsetupdate, rosterBox3.y, rosterBox3.width, rosterBox3.height - ((i % 10 + 2) * lineheight));
                    displayInlineText(page, playerInformation, roster, box, lineheight);
                }
            }
        }

        /// <summary>
        /// Prints each wrapped line with the normal font, moving down lineHeight points per line
        /// from Y.
        /// </summary>
        private void addText(pdfBasePage page, paragraphLineList lineList, float X, float Y, int fontSize, int lineHeight)
        {
            float YSpace = Y;
            for (int i = 0; i < lineList.Count; i++)
            {
                var p1 = lineList[i];

                page.addText(p1.StrLine, X, YSpace, fontNormal, fontSize);
                YSpace -= lineHeight;
            }
        }

        /// <summary>
        /// Joins the text of every given wrapped line in order, with nothing inserted between them.
        /// </summary>
        private string getSubText(paragraphLineList lineList, int numberOfLines)
        {
            string specialText_rtur = "";

            for (int i = 0; i < lineList.Count; i++)
            {
                var p1 = lineList[i];

                specialText_rtur += p1.StrLine;
            }

            return specialText_rtur;
        }

        /// <summary>
        /// Draws a box outline as four line segments, ignoring line width; coordinates are
        /// truncated to whole points.
        /// </summary>
        private void drawRectangleNew(pdfPage page, float x, float y, float width, float height, float lineWidth)
        {
            BoundingBox bb = new BoundingBox(x, y, width, height);
            drawRectangleNew(page, bb);
        }

        /// <summary>
        /// The edges run bottom, right, top, then left, with box.y as the lower edge because PDF y
        /// grows upward.
        /// </summary>
        private void drawRectangleNew(pdfPage page, BoundingBox box)
        {
            page.drawLine((int)box.x, (int)box.y, (int)(box.x + box.width), (int)box.y);
            page.drawLine((int)(box.x + box.width), (int)box.y, (int)(box.x + box.width), (int)(box.y + box.height));
            page.drawLine((int)(box.x + box.width), (int)(box.y + box.height), (int)box.x, (int)(box.y + box.height));
            page.drawLine((int)box.x, (int)(box.y + box.height), (int)box.x, (int)box.y);
        }

        /// <summary>
        /// Prints one cropped line of text inside a box, with its baseline lineHeight points below
        /// the upper edge at y + height. For a box 141.8 high and a line height of 11, that is
        /// 130.8 above box.y.
        /// </summary>
        private void displayInlineText(pdfPage page, string textToDisplay, int fontSize, BoundingBox textBoundingBox, int baseLineHeight)
        {
            float XPosition = textBoundingBox.x;
            float yPosition;
            float lineHeight = baseLineHeight; //The line height it may take on the page, not inside the given bounding box
            //Instead of calculating the position from the top, there is a lowest point that is given by the height so we use that as reference
            yPosition = textBoundingBox.y + textBoundingBox.height - lineHeight;

            // The width and both positions are cast to int for addParagraph, dropping any
            // fractional part.
            string text = cropTextToSingleLine(textToDisplay, (int)textBoundingBox.Width, fontSize, predefinedAlignment.csLeft);
            page.addParagraph(text, (int)XPosition, (int)yPosition, fontNormal, fontSize, baseLineHeight, (int)textBoundingBox.Width);
        }
        #endregion
    }
}
