// Stand-in for the Unity engine: web requests over System.Net.Http, completing on the frame loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private readonly string _url;

        public DownloadHandler downloadHandler;
        public CertificateHandler certificateHandler;

        public Result result { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url)
        {
            _url = url;
        }

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest(url) { downloadHandler = new DownloadHandlerBuffer() };
        }

        /// <summary>
        /// Sends a GET on a background thread; result, responseCode, error and the handler's content are set
        /// before the operation completes on the frame loop. A status of 400 or more is a ProtocolError; no
        /// answer, or a certificate the certificateHandler rejects, is a ConnectionError.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                var handler = new HttpClientHandler();
                if (certificateHandler != null)
                {
                    handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
                        certificateHandler.Validate(certificate.GetRawCertData());
                }
                byte[] body = null;
                try
                {
                    using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
                    using var response = await client.GetAsync(_url);
                    responseCode = (long)response.StatusCode;
                    body = await response.Content.ReadAsByteArrayAsync();
                    result = responseCode >= 400 ? Result.ProtocolError : Result.Success;
                    error = result == Result.Success ? null : "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    result = Result.ConnectionError;
                    error = e.Message;
                }
                if (result == Result.Success && downloadHandler != null)
                {
                    try
                    {
                        downloadHandler.Receive(body);
                    }
                    catch (TypeLoadException e)
                    {
                        result = Result.DataProcessingError;
                        error = e.Message;
                    }
                }
                operation.Finish();
            });
            return operation;
        }

        /// <summary>The stand-in holds nothing native: the connection is closed when the request completes.</summary>
        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class DownloadHandler
    {
        /// <summary>Takes the body of a successful answer; throws when it cannot be read as this handler's content.</summary>
        internal virtual void Receive(byte[] body)
        {
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        private List<AssetEntry> _entries;
        private AssetBundle _assetBundle;

        internal override void Receive(byte[] body)
        {
            _entries = AssetEntry.Parse(Encoding.UTF8.GetString(body));
        }

        /// <summary>The downloaded stand-in bundle, made on first use (on the frame loop); null unless the download succeeded.</summary>
        public AssetBundle assetBundle => _assetBundle ??= _entries == null ? null : new AssetBundle(_entries);
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAssetBundle() };
        }
    }

    public class CertificateHandler
    {
        /// <summary>Asked with the raw certificate of an https server; false fails the request.</summary>
        protected virtual bool ValidateCertificate(byte[] certificateData)
        {
            return false;
        }

        internal bool Validate(byte[] certificateData)
        {
            return ValidateCertificate(certificateData);
        }
    }
}
