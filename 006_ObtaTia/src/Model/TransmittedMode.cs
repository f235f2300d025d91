/*
 * Holds one row of transmitted-file history read through SQLitePCL: the constructor copies eight
 * columns of the current statement row into properties that cannot be changed afterwards, and
 * FileSizeString formats the stored size for display.
 */
using System;
using SQLitePCL;
using Shared.Utilities;

namespace ObtaTia.Model
{
    public class TransmittedMode
    {
        /// <summary>
        /// Columns are read by position, so the query must select id, name, date, transmission
        /// type, file type, size, path and thumbnail path in this order; any other order puts
        /// values in the wrong properties or makes a conversion throw.
        /// </summary>
        public TransmittedMode(ISQLiteStatement statement)
        {
            ID = Convert.ToInt32(statement[0]);
            FileName = Convert.ToString(statement[1]);
            Date = Convert.ToString(statement[2]);
            TransmitionType = Convert.ToString(statement[3]);
            FileType = Convert.ToString(statement[4]);
            FileSize = Convert.ToDouble(statement[5]);
            FilePath = Convert.ToString(statement[6]);
            ThumbnailPath = Convert.ToString(statement[7]);
        }

        public Int32 ID { get; private set; }

        public String FileName { get; private set; }

        public String Date { get; private set; }

        public String TransmitionType { get; private set; }

        public String FileType { get; private set; }

        public double FileSize { get; private set; }

        public String FilePath { get; private set; }

        public String ThumbnailPath { get; private set; }

        public String FileSizeString
        {
            get { return Utils.AdjustedFileSize(FileSize); }
        }
    }
}
