/*
 * Logs store items to a local SQLite table, creating the table on first construction. Each item's
 * name, ID, URI, type and kind are stored as text columns. Inserts run on a background task
 * through the shared connection. Failures are both logged locally through Logger and reported
 * through StatisticAnalysisHelper, not thrown.
 */
using Shared.BaseClass;
using Shared.Utilities;
using ObtaTia.Model;
using ObtaTia.Utilities;
using SQLitePCL;
using System;
using System.Text;
using System.Threading.Tasks;

namespace ObtaTia.Database.Table
{
    public class PopularizationViewTable
    {
        const String TAG = "PopularizationViewTable";
        public PopularizationViewTable()
        {
            // Construction must come before Add, because the insert assumes that the table exists.
            if (!Core.Connection.CheckTableExists(TAG))
            {
                CreatPopularizationViewTable();
            }
        }

        /// <summary>
        /// Every store column is variable-length text, and only ID is generated by SQLite. IF NOT
        /// EXISTS makes a repeated call harmless.
        /// </summary>
        private void CreatPopularizationViewTable()
        {
            StringBuilder tmp = new StringBuilder();
            tmp.Append("CREATE TABLE IF NOT EXISTS ");
            tmp.AppendFormat("{0} (", TAG);
            tmp.Append("ID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,");
            tmp.Append("StoreName VARCHAR(256),");
            tmp.Append("StoreID VARCHAR(64),");
            tmp.Append("StoreUri VARCHAR(512),");
            tmp.Append("StoreType VARCHAR(64),");
            tmp.Append("StoreKind VARCHAR(64)");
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
                // The error goes to the local log first and to the statistics helper second, both
                // under the same label.
                Logger.E(TAG, String.Format("{0}.{1}", TAG, "CreatPopularizationViewTable"), e);
                StatisticAnalysisHelper.Exception_Datebase_IOError(String.Format("{0}.{1}", TAG, "CreatPopularizationViewTable"), e);
            }
        }

        /// <summary>
        /// Because this method is async void, the caller gets control back before the insert runs
        /// and cannot observe its failure.
        /// </summary>
        public async void Add(PopularizeItem info)
        {
            StringBuilder tmp = new StringBuilder();
            tmp.AppendFormat("INSERT INTO {0} ", TAG);
            tmp.Append("(StoreName, StoreID, StoreUri, StoreType, StoreKind) ");
            tmp.Append("VALUES (?, ?, ?, ?, ?)");
            await Task.Run(() =>
            {
                try
                {
                    using (ISQLiteStatement statement = Core.Connection.Instance.Prepare(tmp.ToString()))
                    {
                        // The bind order follows the column list above: Name goes to StoreName, Id
                        // to StoreID, Uri to StoreUri, then StoreType and StoreKind.
                        statement.Bind(1, info.Name);
                        statement.Bind(2, info.Id);
                        statement.Bind(3, info.Uri);
                        statement.Bind(4, info.StoreType);
                        statement.Bind(5, info.StoreKind);
                        statement.Step();
                    }
                }
                catch (Exception e)
                {
                    Logger.E(TAG, String.Format("{0}.{1}", TAG, "Add"), e);
                    StatisticAnalysisHelper.Exception_Datebase_IOError(String.Format("{0}.{1}", TAG, "Add"), e);
                }
            });
        }
    }
}
