/*
 * Copies a file into the application's temporary folder under a new GUID name that keeps the
 * source extension, so "clip.wav" becomes "<guid>.wav", and returns the copy's path.
 */
using System;
using System.IO;

namespace TELTALIA.Utilities
{
    public class FileUtilities
    {
        private IHCVApplication _application;

        public FileUtilities(IHCVApplication application)
        {
            _application = application;
        }

        public string CopyToTmpFolder(string filePath)
        {
            var destination = Path.Combine(_application.TemporaryFolderPath, Guid.NewGuid().ToString() + Path.GetExtension(filePath));
            File.Copy(filePath, destination);
            return destination;
        }
    }
}
