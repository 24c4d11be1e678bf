/*
 * Runs DataUpload as a component in the stubbed player loop against a temporary data folder, which
 * holds a file in a subfolder and one at the top level. The test then opens the zip written to the
 * desktop and checks its entry names. The data folder is set through TELTALIA_DATA_PATH and
 * restored afterwards. The class shares an xUnit collection with other tests that change this
 * variable, so they do not run at the same time.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using UnityStub;
using Xunit;
using Path = System.IO.Path;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The data export in its own scene: DataUpload with the Text it writes to, as the Player's
    /// --data-upload builds it.
    /// </summary>
    [Collection("TELTALIA_DATA_PATH")]
    public class DataUploadTests
    {
        [Fact]
        public void DataFolderIsZippedWithItsFiles()
        {
            // A GUID-named folder keeps this run's data apart from other runs.
            string dataFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string previousData = Environment.GetEnvironmentVariable("TELTALIA_DATA_PATH");
            // The zip lands at a fixed desktop path and is deleted in finally.
            string zip = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "teltalia-data.zip");
            Environment.SetEnvironmentVariable("TELTALIA_DATA_PATH", dataFolder);
            try
            {
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(dataFolder, "files")).FullName, "drill.png"), "png");
                File.WriteAllText(Path.Combine(dataFolder, "user_7.db"), "db");
                var upload = new GameObject("DataUpload").AddComponent<DataUpload>();
                // The Text is attached before any frame runs, because progress is read from it.
                upload.text = upload.gameObject.AddComponent<UnityEngine.UI.Text>();

                // The test waits up to 1000 frames for the closing message; if it times out, the
                // text shown becomes the failure message.
                Assert.True(PlayerLoop.RunFramesUntil(() => upload.text.text.EndsWith("Zip file created!"), 1000), upload.text.text);
                using (var archive = new ZipFile(zip))
                {
                    // The sorted names are relative to the data folder, with "/" separating the
                    // subfolder.
                    Assert.Equal(new[] { "files/drill.png", "user_7.db" }, archive.Cast<ZipEntry>().Select(x => x.Name).OrderBy(x => x));
                }
            }
            finally
            {
                // The loop stop, the zip deletion and the restored variable all run even when an
                // assert fails.
                PlayerLoop.Quit();
                File.Delete(zip);
                Environment.SetEnvironmentVariable("TELTALIA_DATA_PATH", previousData);
            }
        }
    }
}
