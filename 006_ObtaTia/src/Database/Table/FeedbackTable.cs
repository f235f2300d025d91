/*
 * Stores feedback records in a local SQLite table named after TAG, creating the table the first
 * time the class is constructed. Records can be added on a background task, read back newest
 * first, counted, and given a reply. Every method runs on the shared connection from
 * Core.Connection. Most write failures are reported through StatisticAnalysisHelper instead of
 * being thrown, so a caller cannot see that a write failed.
 */
using ObtaTia.Model;
using ObtaTia.Utilities;
using SQLitePCL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ObtaTia.Database.Table
{
    public class FeedbackTable
    {
        /// <summary>
        /// TAG is both the SQL table name and the prefix of every error label.
        /// </summary>
        const String TAG = "FeedbackTable";
        /// <summary>
        /// The table is created before any query runs, so construct this class before calling its
        /// other methods.
        /// </summary>
        public FeedbackTable()
        {
            if (!Core.Connection.CheckTableExists(TAG))
            {
                CreatFeedbackTable();
            }
        }

        /// <summary>
        /// COUNT(ID) is read as Int32 and widened to Int64. The -1 result covers a statement that
        /// yields no row. Because this method has no catch, unlike the writers, an exception
        /// reaches the caller.
        /// </summary>
        public Int64 SelectRecordsCount()
        {

            string query = string.Format("SELECT COUNT(ID) FROM {0}", TAG);
            using (ISQLiteStatement statement = Core.Connection.Instance.Prepare(query))
            {
                if (statement.Step() == SQLiteResult.ROW)
                {
                    return Convert.ToInt32(statement[0]);
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Rows are ordered by FeedbackId descending, not by the auto-increment ID.
        /// </summary>
        public List<FeedbackModel> SelectAll()
        {
            List<FeedbackModel> result = new List<FeedbackModel>();

            StringBuilder tmp = new StringBuilder();
            tmp.AppendFormat("SELECT * FROM {0} ORDER BY FeedbackId DESC", TAG);

            using (ISQLiteStatement statement = Core.Connection.Instance.Prepare(tmp.ToString()))
            {
                while (statement.Step() == SQLiteResult.ROW)
                {
                    FeedbackModel tmpModel = new FeedbackModel();

                    // Index 0 is the auto-increment ID, which is skipped. Indexes 1 to 10 depend
                    // on SELECT * returning columns in the order CreatFeedbackTable declares them,
                    // so changing that schema shifts every index here.
                    tmpModel.feedbackId = Convert.ToDouble(statement[1]);
                    tmpModel.createDate = Convert.ToString(statement[2]);
                    tmpModel.content = Convert.ToString(statement[3]);
                    tmpModel.reply = Convert.ToString(statement[4]);
                    tmpModel.app = Convert.ToString(statement[5]);
                    tmpModel.appVersion = Convert.ToString(statement[6]);
                    tmpModel.deviceModel = Convert.ToString(statement[7]);
                    tmpModel.os = Convert.ToString(statement[8]);
                    tmpModel.osVersion = Convert.ToString(statement[9]);
                    // Replied is stored as 0 or 1, and any nonzero value reads back as true.
                    tmpModel.replied = Convert.ToBoolean(statement[10]);

                    result.Add(tmpModel);
                }
                return result;
            }
        }

        /// <summary>
        /// Because this method is async void, it returns before the insert finishes, and the caller
        /// can neither await it nor catch its errors. A SelectAll issued right after it may not yet
        /// include the new row.
        /// </summary>
        public async void Add(FeedbackModel info)
        {
            StringBuilder tmp = new StringBuilder();
            tmp.AppendFormat("INSERT INTO {0} ", TAG);
            tmp.Append("(FeedbackId, CreateDate, Content, Reply, App, AppVersion, DeviceModel, OS, OSVersion, Replied) ");
            tmp.Append("VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            // The insert runs on a thread-pool task.
            await Task.Run(() =>
            {
                try
                {
                    using (ISQLiteStatement statement = Core.Connection.Instance.Prepare(tmp.ToString()))
                    {
                        statement.Bind(1, info.feedbackId);
                        statement.Bind(2, info.createDate);
                        statement.Bind(3, info.content);
                        statement.Bind(4, info.reply);
                        statement.Bind(5, info.app);
                        statement.Bind(6, info.appVersion);
                        statement.Bind(7, info.deviceModel);
                        statement.Bind(8, info.os);
                        statement.Bind(9, info.osVersion);
                        // SQLite has no boolean type, so the flag is written as 1 or 0.
                        statement.Bind(10, info.replied ? 1 : 0);
                        statement.Step();
                    }
                }
                catch (Exception e)
                {
                    StatisticAnalysisHelper.Exception_Datebase_IOError(String.Format("{0}.{1}", TAG, "Add"), e);
                }
            });
        }


        /// <summary>
        /// This runs synchronously on the calling thread. Every row whose FeedbackId matches gets
        /// the new Reply and Replied values. If no row matches, nothing changes and no error is
        /// raised.
        /// </summary>
        public void UpdateReply(FeedbackModel info)
        {
            StringBuilder tmp = new StringBuilder();
            tmp.AppendFormat("UPDATE {0} ", TAG);
            tmp.Append("set Reply=?, Replied=? ");
            tmp.Append("where FeedbackId=?");

            try
            {
                using (ISQLiteStatement statement = Core.Connection.Instance.Prepare(tmp.ToString()))
                {
                    statement.Bind(1, info.reply);
                    statement.Bind(2, info.replied ? 1 : 0);
                    statement.Bind(3, info.feedbackId);
                    statement.Step();
                }
            }
            catch (Exception e)
            {
                // The error label is "FeedbackTable.Update", not the method name.
                StatisticAnalysisHelper.Exception_Datebase_IOError(String.Format("{0}.{1}", TAG, "Update"), e);
            }
        }

        /// <summary>
        /// Because of IF NOT EXISTS, running this against an existing table leaves the table and
        /// its rows untouched.
        /// </summary>
        private void CreatFeedbackTable()
        {
            StringBuilder tmp = new StringBuilder();
            tmp.Append("CREATE TABLE IF NOT EXISTS ");
            tmp.AppendFormat("{0} (", TAG);
            tmp.Append("ID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,");
            tmp.Append("FeedbackId DOUBLE,");
            tmp.Append("CreateDate VARCHAR(32),");
            tmp.Append("Content VARCHAR(2048),");
            tmp.Append("Reply VARCHAR(2048),");
            tmp.Append("App VARCHAR(256),");
            tmp.Append("AppVersion VARCHAR(32),");
            tmp.Append("DeviceModel VARCHAR(256),");
            tmp.Append("OS VARCHAR(32),");
            tmp.Append("OSVersion VARCHAR(64),");
            tmp.Append("Replied INTEGER");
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
                StatisticAnalysisHelper.Exception_Datebase_IOError(String.Format("{0}.{1}", TAG, "CreatFeedbackTable"), e);
            }
        }
    }
}
