/*
 * Builds raw HTTP response headers as UTF-8 bytes: 200 for whole data, 206 for a byte range
 * described by RangeAcceptHearderInfo, and 404 and 500 for failures. Every status line uses
 * HeaderMask.VERSIONS[1], which is "HTTP/1.0", and every response says Connection: close. Each
 * built header is also logged.
 */
using System;
using System.Text;
using Windows.Web.Http;

namespace ObtaTia.Channel.MicroHTTPServer
{
    class HeaderHelper
    {
        private const string TAG = "HeaderHelper";

        /// <summary>
        /// No data falls back to 404. AppendLine ends each line with the platform newline, and the
        /// final empty line ends the header block.
        /// </summary>
        public static byte[] GetNormalResponseHead(long dataLength)
        {
            if (dataLength <= 0) return Get404Response();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("{0} {1} {2}", HeaderMask.VERSIONS[1], 200, "OK"));
            // The "R" format yields the RFC 1123 date form that HTTP uses.
            sb.AppendLine(string.Format("Date:{0}", DateTime.UtcNow.ToString("R")));
            sb.AppendLine(string.Format("Content-Type:{0}", "application/octet-stream"));
            sb.AppendLine(string.Format("Content-Length:{0}", dataLength.ToString()));
            sb.AppendLine("Connection: close");
            sb.AppendLine("");
            Shared.Utilities.Logger.I(TAG, "Normal response hearder : {0}", sb.ToString());
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        public static byte[] GetPartialContentResponseHead(RangeAcceptHearderInfo rangeInfo)
        {
            if (rangeInfo == null) return Get404Response();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("{0} {1} {2}", HeaderMask.VERSIONS[1], 206, "Partial Content"));
            sb.AppendLine(string.Format("Date:{0}", DateTime.UtcNow.ToString("R")));
            sb.AppendLine(string.Format("Content-Type:{0}", "application/octet-stream"));
            // Positions are inclusive over the total size; for example, bytes 100-199/1000 with a
            // Content-Length of 100.
            sb.AppendLine(string.Format("Content-Range:bytes {0}-{1}/{2}", rangeInfo.RangeStart.ToString(), rangeInfo.RangeEnd.ToString(), rangeInfo.DataLength.ToString()));
            sb.AppendLine(string.Format("Content-Length:{0}", rangeInfo.ActualLength.ToString()));
            sb.AppendLine("Connection: close");
            sb.AppendLine("");
            Shared.Utilities.Logger.I(TAG, "PartialContent response hearder : {0}", sb.ToString());
            return Encoding.UTF8.GetBytes(sb.ToString());
        }


        public static byte[] Get404Response()
        {
            StringBuilder sb = new StringBuilder();
            // The reason phrase is the enum name, NotFound.
            sb.AppendLine(string.Format("{0} {1} {2}", HeaderMask.VERSIONS[1], 404, HttpStatusCode.NotFound.ToString()));
            sb.AppendLine("Connection: close");
            sb.AppendLine("");
            Shared.Utilities.Logger.I(TAG, "404 response hearder : {0}", sb.ToString());
            return Encoding.UTF8.GetBytes(sb.ToString());
        }
        public static byte[] Get500Response(string exMessage)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("{0} {1} {2}", HeaderMask.VERSIONS[1], 500, HttpStatusCode.InternalServerError.ToString()));
            sb.AppendLine("Connection: close");
            // The exception text follows the header lines directly, with no empty line added.
            sb.AppendLine(exMessage);
            Shared.Utilities.Logger.I(TAG, "500 response hearder : {0}", sb.ToString());
            return Encoding.UTF8.GetBytes(sb.ToString());
        }
    }
}
