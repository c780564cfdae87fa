/*
 * Finds a file path not yet on disk by appending a growing counter to the name.
 */
using System.IO;

namespace TrackPilotOrderUpload.Helper
{
    public class UniqueFilePath
    {
        public static string GetUniquePath(string filePath)
        {
            int i = 1;
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            string extension = Path.GetExtension(filePath);
            string directory = Path.GetDirectoryName(filePath);
            var tempFileName = filePath;

            // Returns the input when it is free; with a.txt and a(1).txt both taken it yields
            // a(2).txt.
            while (File.Exists(tempFileName))
            {
                string newFileName = string.Format("{0}({1})", fileName, i++);
                tempFileName = Path.Combine(directory, newFileName + extension);
            }

            return tempFileName;
        }
    }
}
