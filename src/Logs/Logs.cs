/*
 * Holds device log records in memory, writes them to comma-separated text files and reads such
 * files back. A subclass fills the shared logs array by passing a raw response to AddRecords,
 * which decodes fixed 30-byte records and grows the array as needed, while logCount counts the
 * filled slots. SaveLogs writes the subclass's MakeHeader line and then one six-field line per
 * record. GetLogs_Txt checks that header's count against the file and rebuilds the array from
 * those lines. Both paths format records through GetLogs(begin, length), and GetSaveFileName needs
 * date and time to be set first, by Read_Idx, a loaded file or the Time setter.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace VALTAVO.Logs
{
    /// <summary>
    /// One log entry as text fields; SaveLogs and GetLogs_Txt keep the order location,
    /// sequencialNo, date, time, description, condition, and spare is not written.
    /// </summary>
    public class LogFileRecord
    {
        public string location;
        public string sequencialNo;
        public string date;
        public string time;
        public string description;
        public string condition;
        public string spare;
    }

    public abstract partial class LogData
    {
        protected string logTypeString = null;
        protected int logCount = 0;
        protected string equip = null;
        protected string date = null;
        protected string time = null;
        /// <summary>
        /// Backing array, often longer than logCount; slots at and past logCount may be null.
        /// </summary>
        protected LogFileRecord[] logs = null;
        public int LogCount
        {
            get { return logCount; }
        }
        public string Time { get { return time; } set { time = value; } }

        unsafe public abstract string[] SetLogs(void* rsp, int length);
        public abstract string MakeHeader();
        /// <summary>
        /// Nulls every slot but keeps the array length, so later AddRecords calls reuse the same
        /// capacity.
        /// </summary>
        public void ClearLogs()
        {
            Array.Clear(logs, 0, logs.Length);
            logCount = 0;
        }
        /// <summary>
        /// Needs date and time set: with equip X, type SELFTEST and time 12:30:05, the name starts
        /// LOG_X_SELFTEST_ and ends _12-30-05.TXT.
        /// </summary>
        public string GetSaveFileName()
        {
            string ret1 = string.Format("LOG_{0}_{1}_", equip, logTypeString);
            string ret2 = string.Format("{0}_{1}.TXT", date.Replace('/', '-'), time.Replace(':', '-'));

            return ret1 + ret2;
        }
        /// <summary>
        /// FileMode.Create overwrites an existing file. The header's count is logCount, which
        /// GetLogs_Txt later requires to equal the number of record lines.
        /// </summary>
        public void SaveLogs(string fileName)
        {
            using StreamWriter streamWriter = new StreamWriter(File.Open(fileName, FileMode.Create));
            string ret;
            LogFileRecord r;
            
            ret = MakeHeader();
            streamWriter.WriteLine(ret);

            for (int i = 0; i < logCount; i++)
            {
                r = logs[i];
                // Six fields in the order GetLogs_Txt reads them back: location, number, date,
                // time, description, condition.
                ret = string.Format("{0},{1},{2}",
                    string.Format("{0}", r.location),
                    string.Format("{0},{1},{2}", r.sequencialNo, r.date, r.time),
                    string.Format("{0},{1}", r.description, r.condition)
                    );
                streamWriter.WriteLine(ret);
            }
            streamWriter.Close();
        }
        /// <summary>
        /// ptn is passed on as the index of the first record to return.
        /// </summary>
        public string[] GetLogs(string fileName, int ptn)
        {
            string[] ret;
            try { ret = GetLogs_Txt(fileName, ptn); }
            catch (Exception ex) { throw ex; }   //file not found (by FileStream)
            return ret;
        }
        /// <summary>
        /// Builds one display line per record from begin; begin plus length must not pass logCount,
        /// since later slots are null or out of range. The description is left-aligned in ten
        /// columns.
        /// </summary>
        public unsafe string[] GetLogs(int begin, int length)
        {
            string[] ret = new string[length];

            try
            {
                int j = 0;
                for (int i = begin; j < length; i++)
                {
                    ret[j] = string.Format("{0}{1}",
                        string.Format("{0}  {1}  {2}    ", logs[i].sequencialNo, logs[i].date, logs[i].time),
                        string.Format("{0}    {1}    {2, -10}", logs[i].location, logs[i].condition, logs[i].description));
                    j++;
                }
            }
            catch (Exception ex) { throw ex; }

            return ret;
        }
        /// <summary>
        /// Same line format as the ranged overload, for all logCount records.
        /// </summary>
        public unsafe string[] GetLogs()
        {
            string[] ret = new string[logCount];

            try
            {
                for (int i = 0; i < logCount; i++)
                {
                    ret[i] = string.Format("{0}{1}",
                        string.Format("{0}  {1}  {2}    ", logs[i].sequencialNo, logs[i].date, logs[i].time),
                        string.Format("{0}    {1}    {2, -10}", logs[i].location, logs[i].condition, logs[i].description));
                }
            }
            catch (Exception ex) { throw ex; }

            return ret;
        }

        /// <summary>
        /// Reads up to 65535 bytes and takes the date from bytes 1-4 and the time from bytes 5-7,
        /// so the file needs at least 8 bytes.
        /// </summary>
        public void Read_Idx(string fileName) //read ".IDX" file
        {
            BinaryReader binaryReader;
            byte[] data = null;

            try
            {
                binaryReader = new BinaryReader(File.Open(fileName, FileMode.Open));

                try { data = binaryReader.ReadBytes(65535); }
                catch (Exception ex) { binaryReader.Close(); throw ex; } //file seek, read erroe
                binaryReader.Close();
            }
            catch (Exception ex) { throw ex; } //file not found

            date = MakeDateString(data, 1);
            time = MakeTimeString(data, 5);
        }
        /// <summary>
        /// Reads a file that SaveLogs wrote and returns its records from begin on, formatted as
        /// GetLogs formats them. A file of another form throws a FormatException.
        /// </summary>
        public string[] GetLogs_Txt(string fileName, int begin)
        {
            string[] lines = File.ReadAllLines(fileName);
            string[] header = (lines.Length > 0) ? lines[0].Split(',') : new string[0];
            int count;

            // The second header field must be a count equal to the number of lines after the
            // header; a header with fewer than four fields is rejected.
            if (header.Length < 4 || !int.TryParse(header[1], out count) || count != lines.Length - 1)
            {
                throw new FormatException(Path.GetFileName(fileName) + " is not a log file.");
            }
            logTypeString = header[0];
            date = header[2];
            time = header[3];
            // Only a header written by HistoricalLogData.MakeHeader has a fifth field, the
            // equipment.
            equip = (header.Length > 4) ? header[4] : null;
            // The extra slot keeps the array non-empty when count is 0, so doubling in AddRecords
            // can still grow it.
            logs = new LogFileRecord[count + 1];
            logCount = 0;
            for (int i = 1; i <= count; i++)
            {
                string[] f = lines[i].Split(',');
                if (f.Length != 6)
                {
                    throw new FormatException(Path.GetFileName(fileName) + " is not a log file.");
                }
                logs[logCount++] = new LogFileRecord { location = f[0], sequencialNo = f[1], date = f[2], time = f[3], description = f[4], condition = f[5] };
            }
            // begin must be between 0 and the record count; a begin equal to the count gives an
            // empty array.
            return GetLogs(begin, logCount - begin);
        }

        /// <summary>
        /// Adds the 30-byte records of a response: number (2, high first), date (4), time (3),
        /// condition (1: 0 gives conditions[0], any other conditions[1]), description (20). The
        /// unit becomes the log's equipment. Returns the new records' lines.
        /// </summary>
        unsafe protected string[] AddRecords(void* rsp, int length, string[] conditions)
        {
            // The response is read through its native layout; data holds the records and unit
            // names the equipment.
            _tCOM_RESPONSE_PARAM* response = (_tCOM_RESPONSE_PARAM*)rsp;
            int begin = logCount;

            equip = VALTAVO.Communication.CConstCommPID.UnitName(response->unit);
            // Only whole records are read: a length of 65 gives two records, and the last 5 bytes
            // are skipped.
            for (byte* r = response->data; r + 30 <= response->data + length; r += 30)
            {
                // Doubling when full means a 100-slot array grows to 200 on the 101st record.
                if (logCount == logs.Length)
                {
                    Array.Resize(ref logs, logs.Length * 2);
                }
                // Number bytes 0x01 0x02 give 258, written "0258"; trailing spaces of the
                // description are dropped.
                logs[logCount++] = new LogFileRecord
                {
                    location = equip,
                    sequencialNo = string.Format("{0:0000}", r[0] << 8 | r[1]),
                    date = MakeDateString(r + 2),
                    time = MakeTimeString(r + 6),
                    condition = conditions[r[9] == 0 ? 0 : 1],
                    description = System.Text.Encoding.ASCII.GetString(r + 10, 20).TrimEnd()
                };
            }
            // Returns only the lines for the records this call added.
            return GetLogs(begin, logCount - begin);
        }

        /// <summary>
        /// Pins the array so the pointer overloads can read from offset; the offset must leave
        /// enough bytes after it.
        /// </summary>
        unsafe protected string MakeDateString(byte[] data, int offset)
        {
            fixed (byte* p = &data[offset]) { return MakeDateString(p); }
        }

        unsafe protected string MakeTimeString(byte[] data, int offset)
        {
            fixed (byte* p = &data[offset]) { return MakeTimeString(p); }
        }

        /// <summary>
        /// Bytes 0-1 are the year, high byte first, printed last as four digits after bytes 2 and
        /// 3, which are printed as two digits each.
        /// </summary>
        unsafe protected string MakeDateString(byte* dateData)
        {
            int y = *dateData * 256 + *(dateData + 1);
            string r = string.Format("{0:00}-{1:00}-{2:0000}", *(dateData + 2), *(dateData + 3), y);
            return r;
        }
        /// <summary>
        /// Three bytes as two-digit fields: 9, 5, 0 gives "09:05:00".
        /// </summary>
        unsafe protected string MakeTimeString(byte* timeData)
        {
            return string.Format("{0:00}:{1:00}:{2:00}", *timeData, *(timeData + 1), *(timeData + 2));
        }
    }

    public partial class HistoricalLogData : LogData
    {
        private string equipCode = null;

        /// <summary>
        /// Starts with room for 100 records; AddRecords doubles the array when it fills.
        /// </summary>
        public HistoricalLogData()
        {
            logTypeString = "HISTORICAL";
            logs = new LogFileRecord[100];
        }

        unsafe public override string[] SetLogs(void* rsp, int length)
        {
            // A condition byte of 0 reads RECOVERED and any other value OCCURRED.
            return AddRecords(rsp, length, new string[] { "RECOVERED", "OCCURRED" });
        }

        /// <summary>
        /// Five fields: type, count, date, time and equipment, which lets GetLogs_Txt restore
        /// equip.
        /// </summary>
        public override string MakeHeader()
        {
            string ret = string.Format("{0},{1},{2}",
                string.Format("{0}", logTypeString),
                string.Format("{0}", logCount),
                string.Format("{0},{1},{2}", date, time, equip));

            return ret;
        }
    }

    public partial class SelfTestLogData : LogData
    {
        private string equipCode = null;

        public SelfTestLogData(VALTAVO.LogType logType)
        {
            logTypeString = "SELFTEST";
            logs = new LogFileRecord[100];
        }

        unsafe public override string[] SetLogs(void* rsp, int length)
        {
            // A condition byte of 0 reads OK and any other value NG.
            return AddRecords(rsp, length, new string[] { "OK", "NG" });
        }

        /// <summary>
        /// Four fields with no equipment, so loading a self-test file leaves equip null.
        /// </summary>
        public override string MakeHeader()
        {
            string ret = string.Format("{0},{1},{2}",
                string.Format("{0}", logTypeString),
                string.Format("{0}", logCount),
                string.Format("{0},{1}", date, time)
                );

            return ret;
        }
    }
}//VALTAVO.Logs
