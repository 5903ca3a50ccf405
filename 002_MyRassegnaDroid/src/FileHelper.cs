/*
 * Gives shared code plain file access through the dependency service. getPath builds full paths in
 * the app's personal folder, and the other methods take those full paths. LoadFile, SaveFile and
 * DeleteFile report failure as false instead of throwing.
 */
using System;
using System.IO;
using MyRassegna.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(MyRassegna.Droid.FileHelper))]

namespace MyRassegna.Droid
{
    internal class FileHelper : IFileHelper
    {
        public FileHelper()
        {
        }

        /// <summary>
        /// Expects a full path, so a bare file name needs getPath first.
        /// </summary>
        public bool FileExists(string fileName)
        {
            return File.Exists(fileName);
        }

        public string getPath(string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName);
        }

        /// <summary>
        /// On any failure, such as a missing file or no permission, fileData is set to an empty
        /// string so the out value is always assigned.
        /// </summary>
        public bool LoadFile(string filePath, out string fileData)
        {
            try
            {
                using (var sr = new StreamReader(filePath))
                {
                    fileData = sr.ReadToEnd();
                    sr.Close();
                }

                return true;
            }
            catch
            {
                fileData = "";
                return false;
            }
        }

        /// <summary>
        /// StreamWriter with a path overwrites any existing file. The data is written with the
        /// writer's default encoding.
        /// </summary>
        public bool SaveFile(string filePath, string fileData)
        {
            try
            {
                using (var sw = new StreamWriter(filePath))
                {
                    sw.Write(fileData);
                    sw.Close();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// File.Delete does not throw when the file does not exist, so a missing file still returns
        /// true.
        /// </summary>
        bool IFileHelper.DeleteFile(string filePath)
        {
            try
            {
                File.Delete(filePath);

                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
