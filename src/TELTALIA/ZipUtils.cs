/*
 * Static helpers around SharpZipLib that copy data in 4096-byte chunks. Zip writes one file, or
 * several, into a new archive under their bare file names. UnZip extracts flat entries into a
 * destination folder, and CompressFolder archives the top-level files of a folder. UnZip writes
 * only entries whose names contain no "/" and that IsInsideFolder places inside the destination;
 * it skips the rest. Per-entry errors are logged to the Unity console, and extraction carries on.
 */
using System;
using System.IO;

using ICSharpCode;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace TELTALIA
{
    public static class ZipUtils
    {

        /// <summary>
        /// The entry name is the bare file name of SrcFile, and DstFile is created or overwritten.
        /// </summary>
        public static void Zip(string SrcFile, string DstFile)
        {
            FileStream SrcStream = new FileStream(SrcFile, FileMode.Open, FileAccess.Read);
            FileStream DstStream = new FileStream(DstFile, FileMode.Create, FileAccess.Write);

            ZipOutputStream zipoutputstream = new ZipOutputStream(DstStream);

            byte[] data = new byte[4096];

            ZipEntry fileEntry = new ZipEntry(Path.GetFileName(SrcFile));
            zipoutputstream.PutNextEntry(fileEntry);

            int size;

            // The final pass writes zero bytes when Read returns 0, and then the loop ends.
            do
            {
                size = SrcStream.Read(data, 0, data.Length);
                zipoutputstream.Write(data, 0, size);
            } while (size > 0);

            // The zip stream is closed first so the archive is finished before the file streams
            // close.
            zipoutputstream.Close();
            DstStream.Close();
            SrcStream.Close();
        }
        /// <summary>
        /// Uses compression level 9 and stamps every entry with the current time. Files from
        /// different folders that share a name get the same entry name. Any exception is logged
        /// through Unity and swallowed, so the caller gets no signal and the archive may be left
        /// partial.
        /// </summary>
        public static void Zip(string[] filenames, string DstFile)
        {
            try
            {
                using (ZipOutputStream stream = new ZipOutputStream(File.Create(DstFile)))
                {
                    stream.SetLevel(9);

                    byte[] buffer = new byte[4096];
                    foreach (string file in filenames)
                    {
                        ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                        entry.DateTime = DateTime.Now;

                        stream.PutNextEntry(entry);

                        using (FileStream fs = File.OpenRead(file))
                        {
                            int sourceBytes;
                            do
                            {
                                sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                stream.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                    }
                    stream.Finish();
                    stream.Close();
                }
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError(ex.Message);
            }
        }

        /// <summary>
        /// DstFile is used as a folder path. Entries whose names contain "/", which covers files in
        /// subfolders and directory entries, are skipped, as are names that IsInsideFolder rejects.
        /// </summary>
        public static void UnZip(string SrcFile, string DstFile)
        {
            FileStream SrcStream = new FileStream(SrcFile, FileMode.Open, FileAccess.Read);
            ZipInputStream zipinputstream = new ZipInputStream(SrcStream);

            while (true)
            {
                ZipEntry theEntry = zipinputstream.GetNextEntry();

                if (theEntry == null)
                {
                    break;
                }
                string filename = theEntry.Name;
                if (!theEntry.Name.Contains("/"))
                {
                    try
                    {
                        if (!IsInsideFolder(DstFile, filename))
                        {
                            continue;
                        }
                        // An existing file with the same name in the folder is overwritten.
                        FileStream streamWriter = new FileStream(DstFile + "/" + filename, FileMode.Create, FileAccess.Write);
                        int size;
                        byte[] data = new byte[4096];
                        do
                        {
                            size = zipinputstream.Read(data, 0, data.Length);
                            streamWriter.Write(data, 0, size);
                        } while (size > 0);

                        streamWriter.Close();
                    }
                    catch (System.Exception ex)
                    {
                        // The failure is logged and the loop moves on to the next entry.
                        UnityEngine.Debug.Log(ex);
                    }
                }
            }
            zipinputstream.Close();
            SrcStream.Close();
        }

        /// <summary>
        /// Extracts the same way as the two-argument UnZip, closing both streams when GetNextEntry
        /// returns null.
        /// </summary>
        public static void UnZip(string SrcFile, string DstFile, bool setNoBackupFlag)
        {
            FileStream SrcStream = new FileStream(SrcFile, FileMode.Open, FileAccess.Read);
            ZipInputStream zipinputstream = new ZipInputStream(SrcStream);

            while (true)
            {

                ZipEntry theEntry = zipinputstream.GetNextEntry();

                if (theEntry == null)
                {
                    zipinputstream.Close();
                    SrcStream.Close();
                    return;
                }


                string filename = theEntry.Name;

                if (!theEntry.Name.Contains("/"))
                {
                    try
                    {
                        if (!IsInsideFolder(DstFile, filename))
                        {
                            continue;
                        }
                        FileStream streamWriter = new FileStream(DstFile + "/" + filename, FileMode.Create, FileAccess.Write);
                        int size;
                        byte[] data = new byte[4096];
                        do
                        {
                            size = zipinputstream.Read(data, 0, data.Length);
                            streamWriter.Write(data, 0, size);
                        } while (size > 0);

                        streamWriter.Close();
                    }
                    catch (System.Exception ex)
                    {
                        UnityEngine.Debug.Log(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Archives only the files directly in path, not those in subfolders, at compression level
        /// 3. folderOffset strips folderName and the separator after it, so every file path must
        /// start with folderName. For example, "C:\data" (7 characters) gives an offset of 8, which
        /// turns "C:\data\a.txt" into "a.txt".
        /// </summary>
        public static void CompressFolder(string path, string outPathname, string folderName)
        {
            ZipOutputStream outStream = new ZipOutputStream(File.Create(outPathname));
            outStream.SetLevel(3);
            int folderOffset = folderName.Length + (folderName.EndsWith("\\") ? 0 : 1);
            string[] files = System.IO.Directory.GetFiles(path);
            foreach (string filename in files)
            {
                FileInfo fi = new FileInfo(filename);
                string entryName = filename.Substring(folderOffset); // Makes the name in zip based on the folder
                entryName = ZipEntry.CleanName(entryName); // Removes drive from name and fixes slash direction
                ZipEntry newEntry = new ZipEntry(entryName);
                newEntry.DateTime = fi.LastWriteTime; // Note the zip format stores 2 second granularity
                newEntry.Size = fi.Length;
                outStream.PutNextEntry(newEntry);

                byte[] buffer = new byte[4096];
                using (FileStream fs = System.IO.File.OpenRead(filename))
                {
                    StreamUtils.Copy(fs, outStream, buffer);
                }
                // Each entry is closed before the next PutNextEntry.
                outStream.CloseEntry();
            }
            outStream.Close();
        }

        /// <summary>
        /// GetFullPath resolves ".." segments before the comparison. The result must start with the
        /// base folder and be strictly longer than it. For example, folder "out" with name "a.txt"
        /// passes, while a name that resolves to the folder itself or to a place outside it fails.
        /// The ordinal comparison is case-sensitive.
        /// </summary>
        private static bool IsInsideFolder(string folder, string filename)
        {
            string basePath = Path.GetFullPath(folder + "/");
            string fullPath = Path.GetFullPath(folder + "/" + filename);
            return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }
    }
}
