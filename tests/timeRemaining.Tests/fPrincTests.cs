/*
 * Each test deletes the ini file beside the executable, may write its own, then shows the form and
 * pumps messages until the countdown label moves off its initial value. Private controls, fields
 * and menu items are reached by reflection through Get and Item. Answer feeds modal dialogs from a
 * message-loop timer. All tests share that ini file and the process-wide open-forms list, so
 * parallel runs are switched off. Dispose closes every form Start created, so a failing assertion
 * leaves no window behind for the next test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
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
        /// <summary>
        /// Every form Start created, kept so that Dispose can close those a failed test left open.
        /// </summary>
        readonly List<fPrinc> started = new List<fPrinc>();
        /// <summary>
        /// Dialog texts seen while the last Start showed the form; empty when loading raised no
        /// message.
        /// </summary>
        string[] messages;

        public fPrincTests()
        {
            // With the file gone, the form starts with no saved settings unless the test writes
            // some. File.Delete does not throw when the file is absent.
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
            // Show runs inside Answer, so a message box raised while loading is recorded and
            // closed instead of blocking the test.
            messages = Answer(f.Show);
            // This waits up to about 5 s (250 rounds of 20 ms) for the first countdown value. If
            // none comes, Start still returns, and later assertions fail.
            Pump(() => Get<Label>(f, "lTime").Text != "00:00:00");
            return f;
        }

        static T Get<T>(fPrinc f, string name)
        {
            // Reads a private instance field by name. A renamed field makes GetField return null,
            // and this line then throws.
            return (T)typeof(fPrinc).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
        }

        static string Text(string lang, string name)
        {
            // Reloads strings.xml on each call and picks the String by language and name. First
            // throws when either one is missing.
            return XDocument.Load(Path.Combine(Application.StartupPath, "strings.xml")).Descendants("Language")
                .First(l => (string)l.Attribute("name") == lang).Descendants("String")
                .First(s => (string)s.Attribute("name") == name).Value;
        }

        static void WriteIni(string x, DateTime leave)
        {
            // A non-numeric x lets the damaged-ini test make loading fail. The leaving time uses
            // the same yyyy-MM-dd HH:mm:ss text the change dialog accepts.
            File.WriteAllText(INI_FILE, "[Position]\nX=" + x + "\nY=0\n[Apperance]\nTransparency=100\nTrayIcon=False\n" +
                "[Interface]\nLanguage=EN\n[PgmInfos]\nLeavingTime=" + leave.ToString("yyyy-MM-dd HH:mm:ss") + "\n");
        }

        static void Pump(Func<bool> done)
        {
            // The form's timers run only while queued messages are processed here. Pump never
            // fails on its own, so callers assert afterwards.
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
            // A WinForms timer ticks on this thread's message loop, which ShowDialog keeps running
            // inside act, so it fires while a dialog blocks.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Takes the newest visible modal form other than the one last handled, so a dialog
                // still open at the next tick is not answered twice.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(d => d.Modal && d.Visible && d != last);
                if (dialog == null)
                    return;
                last = dialog;
                // Message boxes are recognised by a private msgbox_text field. Other dialogs, such
                // as InputBox, lack it and report their title instead.
                FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                texts.Add(message != null ? (string)message.GetValue(dialog) : dialog.Text);
                // The n-th dialog gets the n-th answer. With one answer given, a second dialog
                // such as a failure message is only recorded and closed.
                if (texts.Count <= answers.Length)
                    answers[texts.Count - 1](dialog);
                else
                    dialog.Close();
            };
            timer.Start();
            // act blocks while any dialog it opens is shown, so the timer has to be running before
            // this call.
            act();
            // Disposing stops the ticks, so a later dialog is not closed by this helper.
            timer.Dispose();
            return texts.ToArray();
        }

        static Action<Form> Type(string text, bool ok = true)
        {
            return d =>
            {
                // Single throws unless the dialog has exactly one text box. The click goes to
                // AcceptButton or CancelButton, the buttons Enter and Escape would press.
                d.Controls.OfType<TextBox>().Single().Text = text;
                ((Button)(ok ? d.AcceptButton : d.CancelButton)).PerformClick();
            };
        }

        static TimeSpan Left(fPrinc f)
        {
            // Parsing fails for any label not in hh:mm:ss form or above 23:59:59.
            return TimeSpan.ParseExact(Get<Label>(f, "lTime").Text, @"hh\:mm\:ss", null);
        }

        // The label shows the time left until leave within the next ticks.
        static void Follows(fPrinc f, DateTime leave)
        {
            // off is how far the label trails the expected time left, in seconds. With leave at
            // 10:00:00, now at 09:00:00.5 and the label at 00:59:59, off is 0.5.
            Func<double> off = () => (leave - DateTime.Now - Left(f)).TotalSeconds;
            // Allows 1 s ahead for rounding and 3 s behind for tick delay, then asserts the same
            // window.
            Pump(() => off() > -1 && off() < 3);
            Assert.InRange(off(), -1, 3);
        }

        /// <summary>
        /// The int fields follow the order of the C struct mallinfo. Only uordblks, the allocated
        /// bytes, is read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct MallInfo { public int arena, ordblks, smblks, hblks, hblkhd, usmblks, fsmblks, uordblks, fordblks, keepcost; }

        [DllImport("libc")]
        static extern MallInfo mallinfo();

        // Bytes of the native heap in use once the finalizers have run; libgdiplus draws there.
        static long NativeHeapInUse()
        {
            // Collecting and finalizing first frees native memory held by unreachable GDI+
            // objects, so only live allocations are counted.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return mallinfo().uordblks;
        }

        static ToolStripMenuItem Item(fPrinc f, string name)
        {
            return Get<ToolStripMenuItem>(f, name + "ToolStripMenuItem");
        }

        static void Mouse(object target, string on, MouseButtons button, int x = 0, int y = 0)
        {
            // Invokes the protected On handler that takes MouseEventArgs, raising the event as one
            // real click would, with a wheel delta of 0.
            target.GetType().GetMethod("On" + on, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(MouseEventArgs) }, null)
                .Invoke(target, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
        }

        // The tray icon's pixels, column by column: b for blue, r for red, . for the rest.
        static string Drawn(NotifyIcon icon)
        {
            // Pixels are read column by column, so two drawings match only if every pixel falls in
            // the same class.
            Bitmap b = icon.Icon.ToBitmap();
            string drawn = "";
            for (int x = 0; x < b.Width; x++)
                for (int y = 0; y < b.Height; y++)
                {
                    Color c = b.GetPixel(x, y);
                    // For example, (R 30, B 230) is b, (R 230, B 40) is r, and grey (128, 128) is
                    // a dot.
                    drawn += c.B > 200 && c.R < 120 ? "b" : c.R > 200 && c.B < 120 ? "r" : ".";
                }
            return drawn;
        }

        [Fact]
        public void Start_counts_down_to_the_leaving_time_and_moves_it_a_day_on_8_hours_after()
        {
            DateTime leave = DateTime.Now.AddHours(1);
            WriteIni("10", leave);
            fPrinc f = Start();
            Assert.Empty(messages);
            // No message, a visible window and TopMost together show that the ini loaded.
            Assert.True(f.Visible && f.TopMost);
            Follows(f, leave);
            f.Close();

            // Ten hours past leave exceeds the 8-hour limit, so leave moves a day on: -10 h + 24 h
            // leaves 14 h.
            WriteIni("10", leave.AddHours(-10));
            f = Start();
            Follows(f, leave.AddHours(14));
        }

        [Fact]
        public void Settings_are_saved_on_exit_and_read_back_on_the_next_start()
        {
            fPrinc f = Start();
            Assert.Empty(messages);
            // Starting with no ini, the form is expected to create one.
            Assert.True(File.Exists(INI_FILE));
            f.Left = 100;
            f.Top = 50;
            f.Opacity = 0.6;
            Get<ToolStripComboBox>(f, "toolStripLanguage").SelectedIndex = 1;
            Answer(Item(f, "changeLeavingTime").PerformClick, Type("2030-01-02 03:04:05"));
            Item(f, "iconInTray").PerformClick();
            // Captured before exit so that, once the form is disposed, Join can show the counting
            // thread ends within 2 s.
            Thread counting = Get<Thread>(f, "myThread");
            Item(f, "exit").PerformClick();
            Assert.True(f.IsDisposed && counting.Join(2000));
            Assert.Contains("LeavingTime=2030-01-02 03:04:05", File.ReadAllText(INI_FILE));

            f = Start();
            Assert.Empty(messages);
            // Every setting changed before exit must come back on the next start, including FR
            // texts on the menu.
            Assert.Equal(new[] { 100, 50 }, new[] { f.Left, f.Top });
            Assert.Equal(0.6, f.Opacity, 3);
            Assert.True(Item(f, "iconInTray").Checked && Get<NotifyIcon>(f, "niIcon").Visible);
            Assert.Equal("FR", Get<ToolStripComboBox>(f, "toolStripLanguage").SelectedItem);
            Assert.Equal(Text("FR", "EXIT"), Item(f, "exit").Text);
            Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), Get<DateTime>(f, "leaveTime"));
        }

        [Fact]
        public void Settings_a_damaged_ini_shows_the_load_failed_text()
        {
            // X=abc cannot be read as a position, so loading must show exactly one message, the
            // English LOAD_FAILED text.
            WriteIni("abc", DateTime.Now);
            Start();
            Assert.Equal(new[] { Text("EN", "LOAD_FAILED") }, messages);
        }

        [Fact]
        public void ChangeLeavingTime_OK_with_a_valid_date_sets_it_and_the_label_follows()
        {
            fPrinc f = Start();
            DateTime leave = DateTime.Now.AddHours(3);
            Assert.Equal(new[] { Text("EN", "CHANGETIME_TITLE") },
                Answer(Item(f, "changeLeavingTime").PerformClick, Type(leave.ToString("yyyy-MM-dd HH:mm:ss"))));
            Follows(f, leave);
        }

        [Fact]
        public void ChangeLeavingTime_a_bad_date_shows_the_failed_text_and_cancel_keeps_the_time()
        {
            fPrinc f = Start();
            DateTime before = Get<DateTime>(f, "leaveTime");
            // The input dialog comes first, then the failure message, which Answer closes as the
            // second dialog.
            Assert.Equal(new[] { Text("EN", "CHANGETIME_TITLE"), Text("EN", "CHANGETIME_FAILED") },
                Answer(Item(f, "changeLeavingTime").PerformClick, Type("tomorrow")));
            // false clicks Cancel, so the typed date must be discarded.
            Answer(Item(f, "changeLeavingTime").PerformClick, Type("2030-01-02 03:04:05", false));
            Assert.Equal(before, Get<DateTime>(f, "leaveTime"));
        }

        [Fact]
        public void SetTransparency_a_value_from_25_to_100_sets_the_opacity()
        {
            fPrinc f = Start();
            // The typed 40 percent becomes opacity 0.4.
            Assert.Equal(new[] { Text("EN", "CHANGEOPACITY_TITLE") }, Answer(Item(f, "setTransparency").PerformClick, Type("40")));
            Assert.Equal(0.4, f.Opacity, 3);
        }

        [Fact]
        public void SetTransparency_10_or_a_word_shows_the_failed_text_and_keeps_the_opacity()
        {
            fPrinc f = Start();
            // 10 is under the 25 minimum and half is no number. Both are rejected, and opacity
            // stays at its start value of 1.0.
            foreach (string value in new[] { "10", "half" })
            {
                // Last picks the failure message that follows the input dialog.
                Assert.Equal(Text("EN", "CHANGEOPACITY_FAILED"), Answer(Item(f, "setTransparency").PerformClick, Type(value)).Last());
                Assert.Equal(1.0, f.Opacity, 3);
            }
        }

        [Fact]
        public void IconInTray_hides_the_window_into_a_blue_icon_with_a_balloon_and_a_double_click_brings_it_back()
        {
            // Two hours ahead keeps the count above a minute, which the icon draws as blue hours
            // and minutes.
            WriteIni("10", DateTime.Now.AddHours(2));
            fPrinc f = Start();
            NotifyIcon icon = Get<NotifyIcon>(f, "niIcon");
            Item(f, "iconInTray").PerformClick();
            Assert.True(!f.Visible && icon.Visible && Item(f, "iconInTray").Checked);
            string hoursAndMinutes = Drawn(icon);
            Assert.True(hoursAndMinutes.Contains("b") && !hoursAndMinutes.Contains("r"));
            // Each language change redraws the icon; a thousand redraws leave no native memory behind.
            long before = NativeHeapInUse();
            // Indices 1 and 0 alternate, so every step really changes the language and redraws the
            // icon.
            for (int i = 1; i <= 1000; i++)
                Get<ToolStripComboBox>(f, "toolStripLanguage").SelectedIndex = i % 2;
            // Growth may be negative. Up to 500000 bytes, about 500 per redraw, is tolerated.
            Assert.InRange(NativeHeapInUse() - before, long.MinValue, 500000);
            Mouse(icon, "MouseClick", MouseButtons.Left);
            // A left click sets the balloon to the time left, within 2 s of the label.
            Assert.InRange((TimeSpan.Parse(icon.BalloonTipText) - Left(f)).TotalSeconds, -2, 2);
            Mouse(icon, "MouseDoubleClick", MouseButtons.Left);
            Assert.True(f.Visible && !icon.Visible && !Item(f, "iconInTray").Checked);
        }

        [Fact]
        public void IconInTray_draws_red_seconds_in_the_last_minute_and_the_language_s_times_up_at_zero()
        {
            // Forty seconds left puts the count in its last minute, drawn as red seconds.
            WriteIni("10", DateTime.Now.AddSeconds(40));
            fPrinc f = Start();
            NotifyIcon icon = Get<NotifyIcon>(f, "niIcon");
            Item(f, "iconInTray").PerformClick();
            string seconds = Drawn(icon);
            Assert.True(seconds.Contains("r") && !seconds.Contains("b"));

            // A leaving time a minute past brings the count to zero. The icon then shows the
            // times-up text, still red but unlike the seconds.
            Answer(Item(f, "changeLeavingTime").PerformClick, Type(DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss")));
            string timesUp = Drawn(icon);
            Assert.True(timesUp.Contains("r") && !timesUp.Contains("b") && timesUp != seconds);
            Get<ToolStripComboBox>(f, "toolStripLanguage").SelectedItem = "FR";
            // The times-up drawing depends on the language, so switching to FR must change the
            // pixels.
            Assert.NotEqual(timesUp, Drawn(icon));
        }

        [Fact]
        public void Language_FR_puts_the_French_texts_on_the_menu_and_messages_and_EN_the_English_back()
        {
            fPrinc f = Start();
            foreach (string lang in new[] { "FR", "EN" })
            {
                Get<ToolStripComboBox>(f, "toolStripLanguage").SelectedItem = lang;
                Assert.Equal(new[] { "LEAVING_TIME", "TRANSPARENCY", "TRAY", "EXIT" }.Select(name => Text(lang, name)),
                    new[] { "changeLeavingTime", "setTransparency", "iconInTray", "exit" }.Select(name => Item(f, name).Text));
                // Typing 10 opens the input dialog and then the failure message, and both texts
                // must be in the selected language.
                Assert.Equal(new[] { Text(lang, "CHANGEOPACITY_TITLE"), Text(lang, "CHANGEOPACITY_FAILED") },
                    Answer(Item(f, "setTransparency").PerformClick, Type("10")));
            }
        }

        [Fact]
        public void Move_a_left_drag_on_the_label_moves_the_window_by_the_mouse_offset()
        {
            fPrinc f = Start();
            Label time = Get<Label>(f, "lTime");
            Point start = f.Location;
            // A right-button press and move must leave the window where it is.
            Mouse(time, "MouseDown", MouseButtons.Right, 5, 5);
            Mouse(time, "MouseMove", MouseButtons.Right, 40, 30);
            Assert.Equal(start, f.Location);
            Mouse(time, "MouseDown", MouseButtons.Left, 5, 5);
            Mouse(time, "MouseMove", MouseButtons.Left, 25, 15);
            Mouse(time, "MouseUp", MouseButtons.Left, 25, 15);
            Mouse(time, "MouseMove", MouseButtons.None, 40, 30);
            // A left press at (5,5) and a move to (25,15) shift the window by (20,10). The move
            // after MouseUp, with no button held, must not move it further.
            Assert.Equal(new Point(start.X + 20, start.Y + 10), f.Location);
        }
    }
}
