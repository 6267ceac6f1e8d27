/*
 * Detects multipart uploads and, for either an ASP.NET HttpRequest or an HttpListenerRequest,
 * takes the body of the first part that has its own Content-Type header and sends it back
 * Base64-encoded as text/plain. Both ParseRequest overloads run the same steps. They check the
 * Content-Type and Content-Length headers and cut the boundary out of Content-Type. Then
 * ZMultipartInputStream skips the preamble, and ReadHeaders and ReadBodyData alternate until a
 * part qualifies or ReadBoundary ends the loop. The static header names and the IIS logger are
 * shared by every method.
 */
using System;
using System.Net;
using System.IO;

using oz.util;
using oz.framework.log;

internal class MultipartRequestHandler {
    public MultipartRequestHandler() {
    }
    /// <summary>
    /// The header lookup ignores case, so "Content-Type" matches. The prefix test is
    /// case-sensitive, so a value starting with "Multipart/" returns false.
    /// </summary>
    public bool IsMultipartContent(System.Web.HttpRequest req) {
        String contentType = req.Headers[contentTypeHeader];

        if (contentType == null) return false;
        if (contentType.StartsWith(multipartPrefix)) return true;
        return false;
    }
    /// <summary>
    /// Same check as the HttpRequest overload, for requests that arrive through HttpListener.
    /// </summary>
    public bool IsMultipartContent(System.Net.HttpListenerRequest req) {
        String contentType = req.Headers[contentTypeHeader];

        if (contentType == null) return false;
        if (contentType.StartsWith(multipartPrefix)) return true;
        return false;
    }

    public void ParseRequest(System.Web.HttpRequest req, System.Web.HttpResponse response) {
        if (req == null) {
            throw new Exception("request parameter is null");
        }
        string contentType = req.Headers[contentTypeHeader];
        if (contentType == null || !contentType.StartsWith(multipartPrefix)) {
            throw new Exception("The request doesn't contain a " + multipartFormData + " or " + multipartMixed + " stream, content type header is " + contentType);
        }

        // A length that OZString.ParseInt reports as -1 is rejected before any body bytes are
        // read.
        int requestLength = OZString.ParseInt(req.Headers["Content-Length"]);
        if (requestLength == -1) {
            throw new Exception("The request was rejected because it's size is unknown");
        }

        ZMultipartInputStream multipartStream = null;
        bool status = false;
        try {
            // 9 is the length of "boundary=". For "multipart/form-data; boundary=abc" the boundary
            // bytes are those of "abc", and everything after the marker up to the end of the
            // header is taken.
            int boundaryIndex = contentType.IndexOf("boundary=");
            if (boundaryIndex < 0) {
                throw new Exception("The request was rejected because no multipart boundary was found");
            }
            byte[] boundary = OZString.ToByteArray(contentType.Substring(boundaryIndex + 9));

            Stream respStream = req.InputStream;
            multipartStream = new ZMultipartInputStream(respStream, boundary);

            MemoryStream baseMS = new MemoryStream();
            // A false result here is reported with the same message as a Content-Type that has no
            // boundary marker.
            status = multipartStream.SkipPreamble();
            if (!status) {
                throw new Exception("The request was rejected because no multipart boundary was found");
            }
            
            // Parts without a Content-Type line are drained into Stream.Null so the reader moves
            // past their bodies. The first part that has one is copied into baseMS and ends the
            // loop. If no part qualifies before ReadBoundary returns false, baseMS stays empty and
            // a zero-length body is sent.
            while (status) {
                String headers = multipartStream.ReadHeaders();
                if (headers.ToLower().IndexOf("content-type") >= 0) {
                    multipartStream.ReadBodyData(baseMS);
                    break;
                } else {
                    multipartStream.ReadBodyData(Stream.Null);
                }
                status = multipartStream.ReadBoundary();
            }

            // Base64 output has 4 characters for every 3 input bytes, rounded up, so 10 bytes
            // become 16 characters. The Content-Length below is set from this encoded length, not
            // from baseMS.
            byte[] data = OZString.ToByteArray(Convert.ToBase64String(baseMS.ToArray()));

            log.Debug("multipart original data size = " + baseMS.Length + ", Base64 encode data size = " + data.Length);

            response.ContentType = "text/plain";
            response.AppendHeader("Content-Length", String.Empty + data.Length);
            Stream outputStream = new BufferedStream(response.OutputStream);
            outputStream.Write(data, 0, data.Length);
            outputStream.Flush();
            baseMS.Close();

            log.Info("Success to multipart data sending.");
        } catch (Exception e) {
            throw new Exception("Processing of " + multipartFormData + " request failed. " + e.Message);
        }
    }

    public void ParseRequest(System.Net.HttpListenerRequest req, System.Net.HttpListenerResponse response) {
        if (req == null) {
            throw new Exception("request parameter is null");
        }
        string contentType = req.Headers[contentTypeHeader];
        if (contentType == null || !contentType.StartsWith(multipartPrefix)) {
            throw new Exception("The request doesn't contain a " + multipartFormData + " or " + multipartMixed + " stream, content type header is " + contentType);
        }

        int requestLength = OZString.ParseInt(req.Headers["Content-Length"]);
        if (requestLength == -1) {
            throw new Exception("The request was rejected because it's size is unknown");
        }

        ZMultipartInputStream multipartStream = null;
        bool status = false;
        try {
            int boundaryIndex = contentType.IndexOf("boundary=");
            if (boundaryIndex < 0) {
                throw new Exception("The request was rejected because no multipart boundary was found");
            }
            byte[] boundary = OZString.ToByteArray(contentType.Substring(boundaryIndex + 9));

            Stream respStream = req.InputStream;
            multipartStream = new ZMultipartInputStream(respStream, boundary);

            MemoryStream baseMS = new MemoryStream();
            status = multipartStream.SkipPreamble();
            if (!status) {
                throw new Exception("The request was rejected because no multipart boundary was found");
            }
            while (status) {
                String headers = multipartStream.ReadHeaders();
                if (headers.ToLower().IndexOf("content-type") >= 0) {
                    multipartStream.ReadBodyData(baseMS);
                    break;
                } else {
                    multipartStream.ReadBodyData(Stream.Null);
                }
                status = multipartStream.ReadBoundary();
            }

            byte[] data = OZString.ToByteArray(Convert.ToBase64String(baseMS.ToArray()));

            log.Debug("multipart original data size = " + baseMS.Length + ", Base64 encode data size = " + data.Length);

            response.ContentType = "text/plain";
            // HttpListenerResponse takes the length through ContentLength64 instead of an appended
            // header.
            response.ContentLength64 = data.Length;
            Stream outputStream = new BufferedStream(response.OutputStream);
            outputStream.Write(data, 0, data.Length);
            outputStream.Flush();
            baseMS.Close();

            log.Info("Success to multipart data sending.");
        } catch (Exception e) {
            throw new Exception("Processing of " + multipartFormData + " request failed. " + e.Message);
        }
    }

    /// <summary>
    /// Header name used by all four public methods; the header collections match names regardless
    /// of case.
    /// </summary>
    private static String contentTypeHeader = "Content-type";
    private static String multipartPrefix = "multipart/";

    private static String multipartFormData = "multipart/form-data";

    private static String multipartMixed = "multipart/mixed";
    private static OZLog log = OZLogManager.GetLogger("IIS");
}
