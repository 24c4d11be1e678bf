/*
 * Unity component that archives all application data when it starts, and shows each status line
 * both in a UI Text and in the Unity log. Progress messages replace the previous progress line
 * instead of piling up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TELTALIA.DataAccess;
using UnityEngine;
using UnityEngine.UI;

public class DataUpload : MonoBehaviour
{
    public Text text;
    
    List<string> lines = new List<string>();
    private const string ProgressMessage = "[Progress] ";

    private async void Start()
    {
        try
        {
            // Sets SharpZipLib's default code page before any archive is written, so the setting
            // applies to ArchiveAllData below.
            ICSharpCode.SharpZipLib.Zip.ZipConstants.DefaultCodePage = 0;

            var application = new TELTALIA.TELTALIAApplication("0.0.0", 0, false);

            var utilityService = new UtilityService(null, application);

            LogMessage($"Application data is located at {application.AppDataFolder}.");

            LogMessage("Preparing data.");

            // Waits five seconds after the preparation message before archiving begins.
            await Task.Delay(5000);

            await utilityService.ArchiveAllData(message =>
            {
                // Every status message from the archiver goes through LogMessage, which also
                // updates the display.
                LogMessage(message);
            }, skipFilesFolder: false);
        }
        catch(Exception ex)
        {
            LogMessage(ex.Message, "Error");
        }
    }

    public void LogMessage(string message, string level = "Info")
    {
        // A progress message overwrites the last line only when that line is also progress. Last()
        // throws on an empty list, so the first logged message must not carry the progress prefix.
        if (message.StartsWith(ProgressMessage) && lines.Last().StartsWith(ProgressMessage))
        {
            lines[lines.Count - 1] = message;
        }
        else
        {
            lines.Add(message);
        }

        // The whole list is redrawn with the current call's level, not the level each line was
        // logged with. The progress prefix is stripped before display.
        var lastLines = from x in lines
                        select $"  >  [{level}] {(x.StartsWith(ProgressMessage) ? x.Remove(0, ProgressMessage.Length) : x)}";

        text.text = string.Join(Environment.NewLine, lastLines);

        Debug.Log(message);
    }
}
