/*
 * Starts the unit process on COM8 and runs the program's entry point on an STA thread. It waits
 * for the first form's handle and a filled port list, then shares that Form1 with the tests. Ui
 * and Handler run code on the form's thread through Invoke, and Wait polls every 50 ms. Dispose
 * closes the window, checks that Main returned, and always stops the unit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace eddyRemoApp1.Tests
{
    /// <summary>
    /// Starts the unit stand-in on COM8 with the sample log (its last log packet, one word long,
    /// sent once with a wrong check byte), and the program as Program.Main builds it, on a thread
    /// of its own.
    /// </summary>
    public sealed class WindowFixture : IDisposable
    {
        public const string Com = "COM8";
        internal Form1 Form;
        Process unit;
        readonly Thread ui;

        public WindowFixture()
        {
            StartUnit();
            // Main runs its message loop on this thread, which WinForms needs in a single-threaded
            // apartment set before Start.
            ui = new Thread(() => typeof(Form1).Assembly.EntryPoint.Invoke(null, null));
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(Wait(() => Application.OpenForms.Count > 0 && Application.OpenForms[0].IsHandleCreated, 10000));
            Form = (Form1)Application.OpenForms[0];
            // Form1_Load fills the port list.
            Assert.True(WaitUi(() => Form.comboBox_port.Items.Count > 0));
        }

        public void StartUnit()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            unit = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "RemoteUnit.exe") + "\" " + Com + " \""
                + Path.Combine(dir, "sample_log.txt") + "\" --bad 1") { UseShellExecute = false });
            // Start-up is judged by COM8.unit appearing in the current directory, waiting up to 10
            // s.
            Assert.True(Wait(() => File.Exists(Com + ".unit"), 10000), "unit stand-in did not start");
        }

        public void StopUnit()
        {
            Process.Start("kill", "-TERM " + unit.Id).WaitForExit();
            Assert.True(unit.WaitForExit(10000));
        }

        public T Ui<T>(Func<T> f)
        {
            // Invoke runs f on the form's thread and blocks until it returns.
            return (T)Form.Invoke(f);
        }

        public void Ui(Action a)
        {
            Form.Invoke(a);
        }

        /// <summary>
        /// Calls one of the window's own event handlers, as its button would.
        /// </summary>
        public void Handler(string name)
        {
            // Calling the handler directly with a null sender works whether or not its button is
            // shown.
            MethodInfo m = typeof(Form1).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
            Ui(() => m.Invoke(Form, new object[] { null, EventArgs.Empty }));
        }

        public static bool Wait(Func<bool> done, int ms = 5000)
        {
            // Checks up to ms/50 times, 50 ms apart (100 times for 5000 ms), then once more, and
            // returns that last result.
            for (int i = 0; i < ms / 50 && !done(); i++)
            {
                Thread.Sleep(50);
            }
            return done();
        }

        public bool WaitUi(Func<bool> done, int ms = 5000)
        {
            return Wait(() => Ui(done), ms);
        }

        public void Connect()
        {
            Ui(() => { Form.comboBox_port.SelectedItem = Com; Form.button_connect.PerformClick(); });
            Assert.True(WaitUi(() => Form.usbcdc.IsConnected == 1));
        }

        public void Dispose()
        {
            try
            {
                Ui(() => Form.Close());
                Assert.True(ui.Join(10000), "Program.Main did not return after the window closed");
                Thread writer = (Thread)typeof(LogOutput).GetField("_thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form.logout);
                Assert.True(writer.IsBackground, "the log writer's thread would keep the program running after the window closed");
            }
            finally
            {
                // Runs even when a check above fails, so the unit process doesn't outlive the
                // tests.
                StopUnit();
            }
        }
    }

    /// <summary>
    /// xUnit builds one WindowFixture for all classes in the window collection and disposes it
    /// after them. Tests in the collection don't run in parallel.
    /// </summary>
    [CollectionDefinition("window")]
    public class WindowCollection : ICollectionFixture<WindowFixture>
    {
    }
}
