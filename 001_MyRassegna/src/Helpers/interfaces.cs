/*
 * Contracts for platform-specific services: web requests, file access and link sharing. Their bool
 * results report success, and loaded data comes back through out parameters.
 */
using System;

namespace MyRassegna.Helpers
{
    public interface ICustomWebRequest
    {
        void Create(string requestUriString, string contentType, string Method, long Length = -1);
        void WriteToStream(byte[] buffer, int offset, int length);
        bool GetResponse(out string response);
        bool CheckUrl(string url);
    }

    public interface IFileHelper
    {
        /// <summary>
        /// MyRassegnaDB passes a bare file name here and uses the returned string as the SQLite
        /// database path for opening, existence checks and deletion.
        /// </summary>
        string getPath(String fileName);
        bool LoadFile(string filePath, out string fileData);
        bool SaveFile(String filePath, String fileData);
        bool DeleteFile(String filePath);

        bool FileExists(string fileName);
    }

    public interface IShareService
    {
        void SharePageLink(string link, object sender);
    }


}
