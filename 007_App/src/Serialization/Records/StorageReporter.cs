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
            SizeInfo si = await GetSizeInfoAsync();
            object[] args = { si.Total / 1024, si.Free / 1024, await(GetBootTimeAsync()) };
            string ret = template == null ? null : String.Format(template, args); // no format shipped: no text

            return ret;
        }
        private static async Task<SizeInfo> GetSizeInfoAsync()
        {
            SizeInfo ret = new SizeInfo();
            try {
                Windows.Storage.FileProperties.BasicProperties bp = await Windows.Storage.ApplicationData.Current.LocalFolder.GetBasicPropertiesAsync();
                IDictionary<string, object> properties = await bp.RetrievePropertiesAsync(new string[] { Utilities.ErrorMessages.N(), "System.Capacity" });
                ret.Total = (ulong)properties["System.Capacity"];
                ret.Free = (ulong)properties[Utilities.ErrorMessages.N()];
            } catch (Exception) {
            }
            return ret;
        }
        private static async Task<ulong> GetBootTimeAsync()
        {
            int ticks = Environment.TickCount;
            ulong ret = (TimeConverter.ToTimestamp(DateTime.Now) - ((uint)ticks / 1000));

            return ret;
        }

        private struct SizeInfo
        {
            public ulong Total;
            public ulong Free;
        }
    }
}
