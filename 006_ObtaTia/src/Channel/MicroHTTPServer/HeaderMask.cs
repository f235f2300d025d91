/*
 * Holds HTTP method and version strings, and turns a request's range header into a checked byte
 * span of a file. GetItem starts from the whole file, overwrites start and end with the parsed
 * numbers, and then clamps the end to the last byte. It returns null whenever no usable range
 * results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObtaTia.Channel.MicroHTTPServer
{
    public class HeaderMask
    {
        public static readonly String[] METHODS = new String[] {
            "GET",
            "POST",
            "PUT",
            "DELETE",
            "HEAD",
            "OPTIONS",
            "CONNECT"
        };

        /// <summary>
        /// Index 1 is the version HeaderHelper writes in every status line.
        /// </summary>
        public static readonly string[] VERSIONS = new string[] { "", "HTTP/1.0", "HTTP/1.1" };
    }

    public class RangeAcceptHearderInfo
    {
        public long RangeStart { get; private set; }
        public long RangeEnd { get; private set; }
        public long DataLength { get; private set; }
        public long ActualLength { get; private set; }

        /// <summary>
        /// Private, so GetItem is the only way to obtain an instance.
        /// </summary>
        RangeAcceptHearderInfo()
        { }

        public static RangeAcceptHearderInfo GetItem(Dictionary<string, string> hearder, long FileSize)
        {
            if (hearder == null) return null;
            // The key must match "range" under the dictionary's own comparer.
            if (!hearder.ContainsKey("range")) return null;
            if (FileSize <= 0) return null;
            RangeAcceptHearderInfo item = new RangeAcceptHearderInfo();
            item.RangeStart = 0;
            item.RangeEnd = FileSize - 1;
            item.DataLength = FileSize;
            item.ActualLength = FileSize;
            string RangeAcceptHearder = hearder["range"];
            // Drops the unit; for example, "bytes=100-199" becomes "100-199".
            if (RangeAcceptHearder.Contains("="))
            {
                RangeAcceptHearder = RangeAcceptHearder.Substring(RangeAcceptHearder.IndexOf("=") + 1);
            }
            try
            {
                if (RangeAcceptHearder.Contains("-"))
                {
                    // An empty side keeps its default. On a 1000-byte file, "500-" gives 500-999,
                    // while "-500" keeps start 0 and ends at 500.
                    string start = RangeAcceptHearder.Substring(0, RangeAcceptHearder.IndexOf("-"));
                    if (!string.IsNullOrEmpty(start))
                        item.RangeStart = (long)Convert.ToDouble(start);
                    string end = RangeAcceptHearder.Substring(RangeAcceptHearder.IndexOf("-") + 1);
                    if (!string.IsNullOrEmpty(end))
                        item.RangeEnd = (long)Convert.ToDouble(end);
                }
                else
                {
                    // A bare number sets only the start, and the end stays at the last byte.
                    item.RangeStart = (long)Convert.ToDouble(RangeAcceptHearder);
                }
                // A start outside 0 to FileSize-1 is rejected.
                if (item.RangeStart < 0 || item.RangeStart >= FileSize)
                {
                    return null;
                }
                // An end past the file is clamped rather than rejected.
                if (item.RangeEnd >= FileSize)
                {
                    item.RangeEnd = FileSize - 1;
                }
                if (item.RangeEnd < item.RangeStart)
                {
                    return null;
                }
                // The count is inclusive: 100-199 gives 100.
                item.ActualLength = item.RangeEnd - item.RangeStart + 1;
            }
            catch (Exception e)
            {
                Shared.Utilities.Logger.E("RangeAcceptHearderInfo", "Range is not valid...Range : {0}", RangeAcceptHearder);
                return null;
            }

            return item;
        }
    }
}
