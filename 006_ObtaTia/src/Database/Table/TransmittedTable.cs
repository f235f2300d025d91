/*
 * Keeps a history of sent and received transfers in a SQLite table named by the TAG constant, and
 * creates that table when an instance is built and it is absent. Each query prepares a statement
 * on the shared Core.Connection.Instance and steps it. It then either reads the single COUNT
 * column or turns each row into a TransmittedMode. Rows are split by the TransmitionType column,
 * which holds the Send or Receive enum name as text, and can also be filtered by the FileType enum
 * name. Two Add overloads write rows by binding values by position, and report database errors to
 * the statistics helper instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SQLitePCL;

namespace ObtaTia.Database.Table
{
    public class TransmittedTable
    {
        /// <summary>
        /// Serves as both the log tag and the SQL table name, so changing it points every statement
        /// in this class at a different table.
        /// </summary>
        private const string TAG = "TransmittedTable";

        /// <summary>
        /// The existence check runs when the object is built, before any query method can be
        /// called, so a fresh database gets its table on first use of this class.
        /// </summary>
        public TransmittedTable()
        {
            if (!Core.Connection.CheckTableExists(TAG))
            {
                CreatTransmittedTable();
            }
        }

        /// <summary>
        /// Counts every row in both directions; it returns -1 only when Step does not yield a row.
        /// </summary>
        public Int64 SelectRecordsCount()
        {
            string strStm = string.Format("SELECT COUNT(ID) FROM {0}", TAG);
            using (var statement = Core.Connection.Instance.Prepare(strStm))
            {
                if (SQLiteResult.ROW == statement.Step())
                {
                    return Convert.ToInt32(statement[0]);
                }
                else { return -1; }
            }
        }

        public List<Model.TransmittedMode> SelectAll()
        {
            List<Model.TransmittedMode> resList = new List<Model.TransmittedMode>();
            // Gives the oldest record first. AUTOINCREMENT makes ID grow with each insert, so
            // ascending ID follows insertion order, unlike the Send and Receive lists below.
            string strStm = string.Format("SELECT * FROM {0} ORDER BY ID", TAG);
            using (var statement = Core.Connection.Instance.Prepare(strStm))
            {
                while (SQLiteResult.ROW == statement.Step())
                {
                    // Each TransmittedMode is built from the statement while it sits on the
                    // current row, before the next Step moves it on.
                    resList.Add(new Model.TransmittedMode(statement));
                }
            }
            return resList;
        }

        #region Send
        public Int64 SelectSendRecordsCount()
        {
            // The enum is matched by its name as text, so Send compares against 'Send', the same
            // form that Add writes through ToString.
            string strStm = string.Format("SELECT COUNT(ID) FROM {0} WHERE TransmitionType='{1}'", 
                TAG, Shared.BaseClass.TransferTypeEnum.Send.ToString());
            using (var statement = Core.Connection.Instance.Prepare(strStm))
            {
                if (SQLiteResult.ROW == statement.Step())
                {
                    return Convert.ToInt32(statement[0]);
                }
                else { return -1; }
            }
        }

        public Int64 SelectSendRecordsCountByFileType(Shared.BaseClass.FileTypeEnum fileType)
        {
            // Both filters must match; a file type with no sent rows gives 0, not -1, because
            // COUNT still returns one row.
            string strStm = string.Format("SELECT COUNT(ID) FROM {0} WHERE TransmitionType='{1}' AND FileType='{2}'",
                TAG, Shared.BaseClass.TransferTypeEnum.Send.ToString(), fileType.ToString());
            using (var statement = Core.Connection.Instance.Prepare(strStm))
            {
                if (SQLiteResult.ROW == statement.Step())
                {
                    return Convert.ToInt32(statement[0]);
                }
                else { return -1; }
            }
        }

        public List<Model.TransmittedMode> SelectSendAll()
        {
            List<Model.TransmittedMode> resList = new List<Model.TransmittedMode>();
            // Descending ID puts the most recently inserted send first.
            string strStm = string.Format("SELECT * FROM {0} WHERE TransmitionType='{1}' ORDER BY ID DESC", 
                TAG, Shared.BaseClass.TransferTypeEnum.Send.ToString());
            using (var statement = Core.Connection.Instance.Prepare(strStm))
            {
                while (SQLiteResult.ROW == statement.Step())
                {
                    resList.Add(new Model.TransmittedMode(statement));
                }
            }
            return resList;
        }

        public List<Model.TransmittedMode> SelectSendByFileType(Shared.BaseClass.FileTypeEnum fileType)
        {
            List<Model.TransmittedMode> resList = new List<Model.TransmittedMode>();
            string strStm = string.Format("SELECT * FROM {0} WHERE TransmitionType='{1}' AND FileType='{2}' ORDER BY ID DESC",
                TAG, Shared.BaseClass.TransferTypeEnum.Send.ToString(), fileType.ToString());
            using (var statement = Core.Connection.Instance.Prepare(strStm))
            {
                while (SQLiteResult.ROW == statement.Step())
                {
                    resList.Add(new Model.TransmittedMode(statement));
                }
            }
            return resList;
        }
        #endregion

        #region Receive
        /// <summary>
        /// Mirrors the Send queries with Receive in the filter, with the same ordering and the same
        /// -1 rule.
        /// </summary>
        public Int64 SelectReceivedRecordsCount()
        {
            string strStm = string.Format("SELECT COUNT(ID) FROM {0} WHERE TransmitionType='{1}'",
                TAG, Shared.BaseClass.TransferTypeEnum.Receive.ToString());
            using (var statement = Core.Connection.Instance.Prepare(strStm))
            {
                if (SQLiteResult.ROW == statement.Step())
                {
                    return Convert.ToInt32(statement[0]);
                }
                else { return -1; }
            }
        }

        public Int64 SelectReceivedRecordsCountByFileType(Shared.BaseClass.FileTypeEnum fileType)
        {
            string strStm = string.Format("SELECT COUNT(ID) FROM {0} WHERE TransmitionType='{1}' AND FileType='{2}'",
                TAG, Shared.BaseClass.TransferTypeEnum.Receive.ToString(), fileType.ToString());
            using (var statement = Core.Connection.Instance.Prepare(strStm))
            {
                if (SQLiteResult.ROW == statement.Step())
                {
                    return Convert.ToInt32(statement[0]);
                }
                else { return -1; }
            }
        }

        public List<Model.TransmittedMode> SelectReceivedAll()
        {
            List<Model.TransmittedMode> resList = new List<Model.TransmittedMode>();
            string strStm = string.Format("SELECT * FROM {0} WHERE TransmitionType='{1}' ORDER BY ID DESC",
                TAG, Shared.BaseClass.TransferTypeEnum.Receive.ToString());
            using (var statement = Core.Connection.Instance.Prepare(strStm))
            {
                while (SQLiteResult.ROW == statement.Step())
                {
                    resList.Add(new Model.TransmittedMode(statement));
                }
            }
            return resList;
        }

        public List<Model.TransmittedMode> SelectReceivedByFileType(Shared.BaseClass.FileTypeEnum fileType)
        {
            List<Model.TransmittedMode> resList = new List<Model.TransmittedMode>();
            string strStm = string.Format("SELECT * FROM {0} WHERE TransmitionType='{1}' AND FileType='{2}' ORDER BY ID DESC",
                TAG, Shared.BaseClass.TransferTypeEnum.Receive.ToString(), fileType.ToString());
            using (var statement = Core.Connection.Instance.Prepare(strStm))
            {
                while (SQLiteResult.ROW == statement.Step())
                {
                    resList.Add(new Model.TransmittedMode(statement));
                }
            }
            return resList;
        }
        #endregion

        /// <summary>
        /// 插入文件信息
        /// </summary>
        public async void Add(Model.TransferModel info)
        {

            // The column list must stay in the same order as bind indexes 1 to 7 below; ID is left
            // out so SQLite assigns it.
            StringBuilder strStm = new StringBuilder();
            strStm.AppendFormat("INSERT INTO {0} ", TAG);
            strStm.Append("(FileName, Date, TransmitionType, FileType, FileSize, FilePath, ThumbnailPath) ");
            strStm.Append("VALUES (?, ?, ?, ?, ?, ?, ?)");
            // The insert runs on a thread-pool task. Because the method returns void, the caller
            // carries on at once and cannot tell when the row has been written.
            await Task.Run(()=>{
                try
                {
                    using(var statement = ObtaTia.Database.Core.Connection.Instance.Prepare(strStm.ToString()))
                    {
                        statement.Bind(1, info.RawName);
                        // Only the calendar date is kept, so the time part is always midnight; the
                        // text format follows the current culture.
                        statement.Bind(2, DateTime.Now.Date.ToString());
                        statement.Bind(3, info.TransferType.ToString());
                        statement.Bind(4, info.FileType.ToString());
                        statement.Bind(5, info.FileSize);
                        statement.Bind(6, info.FilePath);
                        statement.Bind(7, info.ThumbnailPath);
                        // One Step runs the INSERT; it returns no row.
                        statement.Step();
                    }
                }
                catch (Exception ex)
                {
                	// Errors are logged and also sent to the statistics helper; nothing reaches
                	// the caller.
                	Shared.Utilities.Logger.W(TAG, "Add failed...");
               	 	Utilities.StatisticAnalysisHelper.Exception_Datebase_IOError(string.Format("{0}.{1}", TAG, "Add"), ex);
                }

            });
            
        }

        /// <summary>
        /// Synchronous version that always stores the row as Receive with file type File, whatever
        /// the path holds; errors are reported to the statistics helper but not logged.
        /// </summary>
        public void Add(string RawName, double FileSize, string FilePath, string ThumbnailPath)
        {
            StringBuilder strStm = new StringBuilder();
            strStm.AppendFormat("INSERT INTO {0} ", TAG);
            strStm.Append("(FileName, Date, TransmitionType, FileType, FileSize, FilePath, ThumbnailPath) ");
            strStm.Append("VALUES (?, ?, ?, ?, ?, ?, ?)");
            try
            {
                using (var statement = Core.Connection.Instance.Prepare(strStm.ToString()))
                {
                    statement.Bind(1, RawName);
                    statement.Bind(2, DateTime.Now.Date.ToString());
                    statement.Bind(3, Shared.BaseClass.TransferTypeEnum.Receive.ToString());
                    statement.Bind(4, Shared.BaseClass.FileTypeEnum.File.ToString());
                    statement.Bind(5, FileSize);
                    statement.Bind(6, FilePath);
                    statement.Bind(7, ThumbnailPath);
                    statement.Step();
                }
            }
            catch (Exception ex)
            {
                Utilities.StatisticAnalysisHelper.Exception_Datebase_IOError(string.Format("{0}.{1}", TAG, "Add"), ex);
            }
        }

        private void CreatTransmittedTable()
        {
            StringBuilder strStm = new StringBuilder();
            // IF NOT EXISTS lets this statement run without error even when the table is already
            // there.
            strStm.Append("CREATE TABLE IF NOT EXISTS ");
            strStm.AppendFormat("{0} (", TAG);
            // AUTOINCREMENT keeps IDs increasing, and ordering by ID relies on that to match
            // insertion order.
            strStm.Append("ID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,");
            strStm.Append("FileName VARCHAR(256),");
            strStm.Append("Date VARCHAR(16),");
            strStm.Append("TransmitionType VARCHAR(16),");
            strStm.Append("FileType VARCHAR(16),");
            // Stored as DOUBLE; the second Add overload binds a double here.
            strStm.Append("FileSize DOUBLE,");
            strStm.Append("FilePath VARCHAR(1024),");
            strStm.Append("ThumbnailPath VARCHAR(1024)");
            strStm.Append(");");
            try
            {
                using (var statement = Core.Connection.Instance.Prepare(strStm.ToString()))
                {
                    statement.Step();
                }
            }
            catch (Exception ex)
            {
                Utilities.StatisticAnalysisHelper.Exception_Datebase_IOError(
                    string.Format("{0}.{1}", TAG, "CreatTransmittedTable"), ex);
            }
        }
    }
}
