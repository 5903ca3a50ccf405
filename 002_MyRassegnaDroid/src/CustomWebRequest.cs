/*
 * Serves shared code as a dependency-service implementation that wraps one HttpWebRequest at a
 * time, plus a standalone URL reachability check. A caller must call Create first, then
 * WriteToStream for any body, then GetResponse. Those three methods share the request held in
 * httpJsonPost, and each Create replaces it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using MyRassegna.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(MyRassegna.Droid.CustomWebRequest))]

namespace MyRassegna.Droid
{
    public class CustomWebRequest : ICustomWebRequest
    {
        /// <summary>
        /// Holds the request built by the latest Create; WriteToStream and GetResponse throw if
        /// Create has not run yet.
        /// </summary>
        private HttpWebRequest httpJsonPost;
        private HttpWebResponse httpJsonResponse;

        public CustomWebRequest()
        {

        }

        /// <summary>
        /// Opens the request stream, writes the given slice of the buffer, and closes the stream by
        /// disposing it. For a POST, this must happen before GetResponse sends the request.
        /// </summary>
        public void WriteToStream(byte[] buffer, int offset, int length)
        {
            using (var RequestStream = httpJsonPost.GetRequestStream())
            {
                RequestStream.Write(buffer, offset, length);
            }
        }

        /// <summary>
        /// A Length of -1 leaves ContentLength unset, so the default applies; any other value is
        /// sent as the declared body size.
        /// </summary>
        public void Create(string requestUriString, string contentType, string Method, long Length = -1)
        {
            // MYRASSEGNA_SERVER (e.g. http://127.0.0.1:5080) points every request at that server, keeping the URL's path.
            string server = Environment.GetEnvironmentVariable("MYRASSEGNA_SERVER");
            if (!string.IsNullOrEmpty(server)) requestUriString = server.TrimEnd('/') + new Uri(requestUriString).PathAndQuery;
            httpJsonPost = (HttpWebRequest)WebRequest.Create(requestUriString);
            httpJsonPost.ContentType = contentType;
            httpJsonPost.Method = Method;

            if (Length != -1)
                httpJsonPost.ContentLength = Length;
        }

        /// <summary>
        /// Any exception, including a WebException for an error HTTP status, returns false and puts
        /// the exception message into response instead of a body.
        /// </summary>
        public bool GetResponse(out string response)
        {
            try
            {
                httpJsonResponse = (HttpWebResponse)httpJsonPost.GetResponse();

                using (StreamReader sr = new StreamReader(httpJsonResponse.GetResponseStream()))
                {
                    response = sr.ReadToEnd();
                }

                return true;
            }
            catch (Exception ex)
            {
                response = ex.Message;

                return false;
            }
        }

        /// <summary>
        /// Sends a HEAD request with a 100 ms timeout. It returns true only for status 200;
        /// redirects and other codes fail.
        /// </summary>
        bool ICustomWebRequest.CheckUrl(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 100;
            request.Method = "HEAD";

            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {

                    return (response.StatusCode == HttpStatusCode.OK);
                }
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
