/*
 * Builds a storage report by filling the format string looked up by m() with the local folder's
 * capacity and free space in KiB and an estimated boot time in seconds since 1970, returning null
 * when no format is found.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Serialization.Records
{
    internal static class StorageReporter
    {
        public static async Task<string> GetReportAsync()
        {
            string template = Utilities.ErrorMessages.m();
            SizeInfo sizeInfo = await GetSizeInfoAsync();
            // Both sizes are floored to KiB, so 5000 bytes gives 4, and they stay 0 when the
            // property query failed.
            object[] args = { sizeInfo.Total / 1024, sizeInfo.Free / 1024, await GetBootTimeAsync() };
            return template == null ? null : String.Format(template, args); // no format shipped: no text
        }
        private static async Task<SizeInfo> GetSizeInfoAsync()
        {
            SizeInfo sizeInfo = new SizeInfo();
            try {
                Windows.Storage.FileProperties.BasicProperties basicProperties = await Windows.Storage.ApplicationData.Current.LocalFolder.GetBasicPropertiesAsync();
                IDictionary<string, object> properties = await basicProperties.RetrievePropertiesAsync(new string[] { Utilities.ErrorMessages.N(), "System.Capacity" });
                sizeInfo.Total = (ulong)properties["System.Capacity"];
                sizeInfo.Free = (ulong)properties[Utilities.ErrorMessages.N()];
            } catch (Exception) {
            }
            return sizeInfo;
        }
        private static async Task<ulong> GetBootTimeAsync()
        {
            // TickCount is cast to uint first, so a wrapped negative count stays positive; for
            // example, a current time of 5000 s and a TickCount of 90,000 ms give 4910.
            return TimeConverter.ToTimestamp(DateTime.Now) - ((uint)Environment.TickCount / 1000);
        }

        private struct SizeInfo
        {
            public ulong Total;
            public ulong Free;
        }
    }
}
