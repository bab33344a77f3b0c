/*
 * Enables visual styles, then runs Form1's message loop on the STA thread until the form closes.
 */
using System;
using System.Windows.Forms;

namespace eddyRemoApp1
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
            
        }
    }
}
