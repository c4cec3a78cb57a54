// Stand-in for the Apache Thrift runtime: an HTTP client transport (each Flush POSTs the request and takes the reply).
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Thrift.Transport
{
    public class THttpClient : TTransport
    {
        // One client for all transports; a call that gets no reply within 30 s fails as TimedOut.
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly Uri uri;
        private readonly MemoryStream outputStream = new MemoryStream();
        private MemoryStream inputStream;

        /// <summary>
        /// Unlike the library's THttpClient, this stub takes only the address and has no settable
        /// timeouts or custom request headers. Every call uses the shared client's fixed 30 s limit
        /// and sends only the Content-Type and Accept headers.
        /// </summary>
        public THttpClient(Uri u)
        {
            uri = u;
        }

        public override bool IsOpen => true;

        public override void Open()
        {
        }

        public override void Close()
        {
            inputStream = null;
            outputStream.SetLength(0);
        }

        public override int Read(byte[] buf, int off, int len)
        {
            if (inputStream == null)
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "No request has been sent");
            }
            return inputStream.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            outputStream.Write(buf, off, len);
        }

        public override void CheckReadBytesAvailable(long count)
        {
            if (inputStream != null && count > inputStream.Length - inputStream.Position)
            {
                throw new TTransportException(TTransportException.ExceptionType.EndOfFile, "Length " + count + " exceeds the reply");
            }
        }

        /// <summary>Sends what was written as one POST and keeps the whole reply body for reading.</summary>
        public override void Flush()
        {
            ByteArrayContent content = new ByteArrayContent(outputStream.ToArray());
            outputStream.SetLength(0);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-thrift");
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, uri) { Content = content })
                {
                    request.Headers.Accept.ParseAdd("application/x-thrift");
                    using (HttpResponseMessage response = Http.Send(request))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            throw new TTransportException(TTransportException.ExceptionType.Unknown, "HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase + " from " + uri);
                        }
                        MemoryStream body = new MemoryStream();
                        response.Content.ReadAsStream().CopyTo(body);
                        body.Position = 0;
                        inputStream = body;
                    }
                }
            }
            catch (Exception ex) when (!(ex is TTransportException))
            {
                TTransportException.ExceptionType type = ex is OperationCanceledException ? TTransportException.ExceptionType.TimedOut : TTransportException.ExceptionType.Unknown;
                throw new TTransportException(type, "HTTP request to " + uri + " failed: " + ex.Message, ex);
            }
        }
    }
}
