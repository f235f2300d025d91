/*
 * Records geographic positions with a timestamp and a formatted address in a local SQLite table,
 * creating the table on first construction. Inserts run on a background task through the shared
 * connection. Failures are reported through StatisticAnalysisHelper, not thrown.
 */
using Shared.BaseClass;
using ObtaTia.Utilities;
using SQLitePCL;
using System;
using System.Text;
using System.Threading.Tasks;
using Windows.Devices.Geolocation;

namespace ObtaTia.Database.Table
{
    public class GeoTrackingInfoTable
    {
        const String TAG = "GeoTrackingInfoTable";
        public GeoTrackingInfoTable()
        {
            // The table is created once, here, before Add can insert into it.
            if (!Core.Connection.CheckTableExists(TAG))
            {
                CreatGeoTrackingInfoTable();
            }
        }

        private void CreatGeoTrackingInfoTable()
        {
            StringBuilder tmp = new StringBuilder();
            tmp.Append("CREATE TABLE IF NOT EXISTS ");
            tmp.AppendFormat("{0} (", TAG);
            tmp.Append("ID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,");
            tmp.Append("Date VARCHAR(32),");
            tmp.Append("Geopoint VARCHAR(128),");
            tmp.Append("GeoCode VARCHAR(512)");
            tmp.Append(");");

            try
            {
                using (ISQLiteStatement statement = Core.Connection.Instance.Prepare(tmp.ToString()))
                {
                    statement.Step();
                }
            }
            catch (Exception e)
            {
                StatisticAnalysisHelper.Exception_Datebase_IOError(String.Format("{0}.{1}", TAG, "CreatGeoTrackingInfoTable"), e);
            }
        }

        /// <summary>
        /// Because this method is async void, it returns before the row is written, and the caller
        /// cannot await it.
        /// </summary>
        public async void Add(BasicGeoposition position, string formattedAddress)
        {
            StringBuilder tmp = new StringBuilder();
            tmp.AppendFormat("INSERT INTO {0} ", TAG);
            tmp.Append("(Date, Geopoint, GeoCode) ");
            tmp.Append("VALUES (?, ?, ?)");
            await Task.Run(() =>
            {
                try
                {
                    using (ISQLiteStatement statement = Core.Connection.Instance.Prepare(tmp.ToString()))
                    {
                        // DateTime.Now.ToString() uses the current culture, so the stored date
                        // text varies with device settings.
                        statement.Bind(1, DateTime.Now.ToString());
                        // Invariant culture keeps "." as the decimal mark, so the comma only
                        // separates the two coordinates. For example, latitude 12.5 and longitude
                        // -3.25 become "12.5,-3.25".
                        statement.Bind(2, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", position.Latitude, position.Longitude));
                        statement.Bind(3, formattedAddress);
                        statement.Step();
                    }
                }
                catch (Exception e)
                {
                    StatisticAnalysisHelper.Exception_Datebase_IOError(String.Format("{0}.{1}", TAG, "Add"), e);
                }
            });
        }
    }
}
