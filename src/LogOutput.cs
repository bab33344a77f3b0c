/*
 * Rows are collected in memory and written in one batch to a timestamped CSV file. A background
 * thread started in the constructor spins until output_flg becomes true. It then opens a new file,
 * writes the title row and every buffered row, closes the file and resets the row count. Callers
 * must fill rows with SetDataToBuffer before setting output_flg. The buffer and count are shared
 * between the caller's thread and the log thread without locking.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;

namespace eddyRemoApp1
{
    class LogOutput
    {
        /// <summary>
        /// Maximum rows per batch; SetDataToBuffer has no bounds check, so a 20001st row before a
        /// flush throws IndexOutOfRangeException.
        /// </summary>
        private const int LogDNum = 20000;
        /// <summary>
        /// Maximum columns per row; a buflen above 30 throws in SetDataToBuffer.
        /// </summary>
        private const int buf_string_len = 30;
        public const int data_type_namelen = 1;

        private struct buf_t
        {
            public string[] buf;
            public int colnum;
        };
        /// <summary>
        /// Set true by a caller to request a write; log_thread clears it once the file is closed.
        /// </summary>
        public bool output_flg;
        StreamWriter swr;
        string dirname;

        const string title_row = "項目値,年月日,時分秒,GPS緯度,GPS経度,幹径(cm),高さ(m),バッテリ電圧(V),エラーコード,動作情報";
        const string datafile_name = "eddy_log.csv";
      
        int datatotalnum;
        private Thread _thread;
        buf_t[] databuf;

        public LogOutput()
        {
            databuf = new buf_t[LogDNum];

            for (int i = 0; i < LogDNum; i++)
            {
                databuf[i].buf = new string[buf_string_len];
            }

            dirname = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + "eddyLog\\";
            try
            {
                // CreateDirectory does nothing if the folder exists; other failures are swallowed
                // and surface as a null swr.
                System.IO.Directory.CreateDirectory(dirname);
            }
            catch
            { }

            _thread = new System.Threading.Thread(log_thread);
            _thread.IsBackground = true;
            _thread.Start();


        }

        ~LogOutput()
        {
            if(_thread != null)
            {
                _thread.Abort(); //強制終了
            }
            else{
            }
        }

        private void Reset()
        {
            datatotalnum = 0;
        }

        private void OpenDataFile()
        {
            string file_name;
            DateTime dt = DateTime.Now;
            // Second resolution, e.g. yyyyMMdd_HHmmss_eddy_log.csv, so two batches in the same
            // second reuse one name.
            file_name = dirname + dt.Year.ToString() + dt.Month.ToString("00") + dt.Day.ToString("00") + "_" + dt.Hour.ToString("00") + dt.Minute.ToString("00") + dt.Second.ToString("00") + "_" + datafile_name;

            try
            {
                // false overwrites an existing file; on failure swr keeps its previous value.
                swr = new System.IO.StreamWriter(file_name, false, System.Text.Encoding.UTF8);
            }
            catch { }
        }

        public void CloseFile()
        {
            try
            {
                swr.WriteLine();
                swr.Close();
            }
            catch
            {

            }
        }

        public void SetDataToBuffer(string[] buf, int buflen)
        {
            for (int i = 0; i < buflen; i++)
            {
                // Slots past buflen keep old values from an earlier row, but colnum limits what is
                // written.
                databuf[datatotalnum].buf[i] = buf[i];
            }
            databuf[datatotalnum].colnum = buflen;
            datatotalnum++;
        }

        private void OutTitleRow()
        {
            if (swr != null)
            {
                swr.WriteLine(title_row);
            }
            else
            {

            }

        }

        private void OutDataToFile()
        {
            OutTitleRow();
            for (int i = 0; i < datatotalnum; i++)
            {
                try
                {
                    for (int j = 0; j < databuf[i].colnum; j++)
                    {
                        swr.Write(databuf[i].buf[j]);
                        // Every field, including the last, is followed by a comma.
                        swr.Write(",");
                    }
                    swr.WriteLine();
                }
                catch { }
            }

        }

        void log_thread()
        {
            while (true)
            {
                // Busy-waits with no sleep until a caller sets output_flg.
                while (output_flg == false)
                { }

                OpenDataFile();
                OutDataToFile();
                CloseFile();
                // Runs after CloseFile so the next batch starts again at row 0.
                Reset();

                output_flg = false;

            }
        }
    }
}
