/*
 * Saves a summary row for each finished transfer to a local SQLite table, creating the table on
 * first construction. Each row holds the speed, the file count, the total size and the time spent.
 * Inserts run on a background task through the shared connection, and failures are reported, not
 * thrown.
 */
using Shared.BaseClass;
using ObtaTia.Utilities;
using ObtaTia.ViewModel;
using SQLitePCL;
using System;
using System.Text;
using System.Threading.Tasks;

namespace ObtaTia.Database.Table
{
    public class TransmittedResultTable
    {
        const String TAG = "TransmittedResultTable";
        public TransmittedResultTable()
        {
            // Construction ensures that the table exists before Add inserts into it.
            if (!Core.Connection.CheckTableExists(TAG))
            {
                CreatTransmittedResultTable();
            }
        }

        /// <summary>
        /// All four measures are DOUBLE columns, including the file count. IF NOT EXISTS leaves any
        /// existing table untouched.
        /// </summary>
        private void CreatTransmittedResultTable()
        {
            StringBuilder tmp = new StringBuilder();
            tmp.Append("CREATE TABLE IF NOT EXISTS ");
            tmp.AppendFormat("{0} (", TAG);
            tmp.Append("ID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,");
            tmp.Append("Speed DOUBLE,");
            tmp.Append("FileCount DOUBLE,");
            tmp.Append("FileSizeCount DOUBLE,");
            tmp.Append("TimeSpend DOUBLE");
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
                StatisticAnalysisHelper.Exception_Datebase_IOError(String.Format("{0}.{1}", TAG, "CreatTransmittedResultTable"), e);
            }
        }

        /// <summary>
        /// Because this method is async void, it returns before the row is written, and an insert
        /// failure only reaches StatisticAnalysisHelper.
        /// </summary>
        public async void Add(TransferResultViewModel info)
        {
            StringBuilder tmp = new StringBuilder();
            tmp.AppendFormat("INSERT INTO {0} ", TAG);
            tmp.Append("(Speed, FileCount, FileSizeCount, TimeSpend) ");
            tmp.Append("VALUES (?, ?, ?, ?)");
            await Task.Run(() =>
            {
                try
                {
                    using (ISQLiteStatement statement = Core.Connection.Instance.Prepare(tmp.ToString()))
                    {
                        // The view-model names differ from the column names: TransferSpeed goes to
                        // Speed, TotalFileCount to FileCount, TotalFileSize to FileSizeCount, and
                        // TotalSpendTimes to TimeSpend.
                        statement.Bind(1, info.TransferSpeed);
                        statement.Bind(2, info.TotalFileCount);
                        statement.Bind(3, info.TotalFileSize);
                        statement.Bind(4, info.TotalSpendTimes);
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
