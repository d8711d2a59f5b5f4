using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace timeRemaining.Tests
{
    // Drives fPrinc as Program starts it, through its own controls; dialogs are answered here.
    public class fPrincTests : IDisposable
    {
        static readonly string INI_FILE = Path.Combine(Application.StartupPath, "timeRemaining.ini");
        readonly List<fPrinc> started = new List<fPrinc>();
        string[] messages;

        public fPrincTests()
        {
            File.Delete(INI_FILE);
        }

        public void Dispose()
        {
            foreach (fPrinc f in started.Where(f => !f.IsDisposed))
                f.Close();
        }

        fPrinc Start()
        {
            fPrinc f = new fPrinc();
            started.Add(f);
            messages = Answer(f.Show);
            Pump(() => f.Controls[0].Text != "00:00:00");
            return f;
        }

        static T Get<T>(fPrinc f, string name)
        {
            return (T)typeof(fPrinc).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
        }

        static string Text(string lang, string name)
        {
            return XDocument.Load(Path.Combine(Application.StartupPath, "strings.xml")).Descendants("Language")
                .First(l => (string)l.Attribute("name") == lang).Descendants("String")
                .First(s => (string)s.Attribute("name") == name).Value;
        }

        static void WriteIni(string x, DateTime leave)
        {
            File.WriteAllText(INI_FILE, "[Position]\nX=" + x + "\nY=0\n[Apperance]\nTransparency=100\nTrayIcon=False\n" +
                "[Interface]\nLanguage=EN\n[PgmInfos]\nLeavingTime=" + leave.ToString("yyyy-MM-dd HH:mm:ss") + "\n");
        }

        static void Pump(Func<bool> done)
        {
            for (int i = 0; i < 250 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        // Runs act; each modal dialog it opens gets the next answer (any more are closed), and
        // the dialogs' texts are returned: a message box's message, else the title.
        static string[] Answer(Action act, params Action<Form>[] answers)
        {
            List<string> texts = new List<string>();
            Form last = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(d => d.Modal && d.Visible && d != last);
                if (dialog == null)
                    return;
                last = dialog;
                FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                texts.Add(message != null ? (string)message.GetValue(dialog) : dialog.Text);
                if (texts.Count <= answers.Length)
                    answers[texts.Count - 1](dialog);
                else
                    dialog.Close();
            };
            timer.Start();
            act();
            timer.Dispose();
            return texts.ToArray();
        }

        static Action<Form> Type(string text)
        {
            return d =>
            {
                d.Controls.OfType<TextBox>().Single().Text = text;
                ((Button)d.AcceptButton).PerformClick();
            };
        }

        static TimeSpan Left(fPrinc f)
        {
            return TimeSpan.ParseExact(f.Controls[0].Text, @"hh\:mm\:ss", null);
        }

        [Fact]
        public void Start_counts_down_to_the_leaving_time_and_moves_it_a_day_on_8_hours_after()
        {
            DateTime leave = DateTime.Now.AddHours(1);
            WriteIni("10", leave);
            fPrinc f = Start();
            Assert.Empty(messages);
            Assert.True(f.Visible && f.TopMost);
            Assert.InRange((leave - DateTime.Now - Left(f)).TotalSeconds, -1, 3);
            f.Close();

            WriteIni("10", leave.AddHours(-10));
            f = Start();
            Assert.InRange((leave.AddHours(14) - DateTime.Now - Left(f)).TotalSeconds, -1, 3);
        }

        [Fact]
        public void Settings_are_saved_on_exit_and_read_back_on_the_next_start()
        {
            fPrinc f = Start();
            Assert.Empty(messages);
            Assert.True(File.Exists(INI_FILE));
            f.Left = 100;
            f.Top = 50;
            f.Opacity = 0.6;
            Get<ToolStripComboBox>(f, "toolStripLanguage").SelectedIndex = 1;
            Answer(Get<ToolStripMenuItem>(f, "changeLeavingTimeToolStripMenuItem").PerformClick, Type("2030-01-02 03:04:05"));
            Get<ToolStripMenuItem>(f, "iconInTrayToolStripMenuItem").PerformClick();
            Get<ToolStripMenuItem>(f, "exitToolStripMenuItem").PerformClick();
            Assert.True(f.IsDisposed);
            Assert.Contains("LeavingTime=2030-01-02 03:04:05", File.ReadAllText(INI_FILE));

            f = Start();
            Assert.Empty(messages);
            Assert.Equal(new[] { 100, 50 }, new[] { f.Left, f.Top });
            Assert.Equal(0.6, f.Opacity, 3);
            Assert.True(Get<ToolStripMenuItem>(f, "iconInTrayToolStripMenuItem").Checked && Get<NotifyIcon>(f, "niIcon").Visible);
            Assert.Equal("FR", Get<ToolStripComboBox>(f, "toolStripLanguage").SelectedItem);
            Assert.Equal(Text("FR", "EXIT"), Get<ToolStripMenuItem>(f, "exitToolStripMenuItem").Text);
            Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), Get<DateTime>(f, "leaveTime"));
        }

        [Fact]
        public void Settings_a_damaged_ini_shows_the_load_failed_text()
        {
            WriteIni("abc", DateTime.Now);
            Start();
            Assert.Equal(new[] { Text("EN", "LOAD_FAILED") }, messages);
        }
    }
}
