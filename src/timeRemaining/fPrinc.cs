/*
 * Shows a countdown to a leaving time, either in a small borderless topmost window or as a tray
 * icon whose image is redrawn with the time left. On load the form builds its file paths, reads
 * its settings from an INI file and its texts from an XML strings file, then starts a background
 * thread. About once a second that thread marshals onto the UI thread to refresh the label and the
 * icon. Eight hours after the leaving time has passed, the leaving time moves forward by one day.
 * Closing the form stops the thread and writes the position, opacity, tray mode, language and
 * leaving time back to the INI file.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ini;
using System.Threading;
using System.Xml;
using timeRemaining.Properties;
using System.Resources;
using System.Runtime.InteropServices;

namespace timeRemaining
{
    public partial class fPrinc : Form
    {
        // Const
        String TIME_REMAINING_FILE = "timeRemaining.ini";
        /// <summary>
        /// Both file names start out bare and are turned into full paths under the startup folder
        /// in fPrinc_Load, which is why they are fields rather than constants.
        /// </summary>
        String XML_STRINGS_FILE = "strings.xml";
        const String VERSION = "1.2.4";
        // Hours are counted in full, days included: {0} takes the hours and {1} the time left.
        const String TIME_FORMAT = "{0:00}:{1:mm:ss}";
        /// <summary>
        /// The tray icon text has two rows: total hours with a colon on top and minutes below.
        /// Seconds are drawn alone only during the final minute.
        /// </summary>
        const String TIME_ICON_HOUR_FORMAT = "{0:00}:";
        const String TIME_ICON_MIN_FORMAT = "mm";
        const String TIME_ICON_SEC_FORMAT = "ss";
        /// <summary>
        /// Used both to store the leaving time in the INI file and to prefill the change-time
        /// prompt.
        /// </summary>
        const String DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Once now minus leaveTime reaches this offset, updatetime adds ADD_DATE_DAY. Example: a
        /// leaving time of 16:00 rolls over to 16:00 the next day at midnight. A stored time
        /// several days old advances one day per tick.
        /// </summary>
        System.TimeSpan CHANGE_DATE_OFFSET = new TimeSpan(8, 0, 0);
        System.TimeSpan ADD_DATE_DAY = new TimeSpan(1, 0, 0, 0);
        /// <summary>
        /// These codes are added to the language combo in this order, so loadSaveValues can map EN
        /// to index 0 and FR to index 1.
        /// </summary>
        const String S_LANGUAGE_EN = "EN";
        const String S_LANGUAGE_FR = "FR";

        /// <summary>
        /// Names expected in the strings file: Language elements carrying a name attribute, and
        /// String elements carrying a name attribute whose text is the value.
        /// </summary>
        const String S_LANGUAGE_NODE = "Language";
        const String S_MESSAGE_NODE = "Messages";
        const String S_INTERFACE_NODE = "Interface";
        const String S_STRING_NODE = "String";
        const String S_NAME_ATTR = "name";
        const String S_STRING_LOAD_FAILED = "LOAD_FAILED";
        const String S_STRING_CHANGETIME_PROMPT = "CHANGETIME_PROMPT";
        const String S_STRING_CHANGETIME_TITLE = "CHANGETIME_TITLE";
        const String S_STRING_CHANGETIME_FAILED = "CHANGETIME_FAILED";
        const String S_STRING_CHANGEOPACITY_PROMPT = "CHANGEOPACITY_PROMPT";
        const String S_STRING_CHANGEOPACITY_TITLE = "CHANGEOPACITY_TITLE";
        const String S_STRING_CHANGEOPACITY_FAILED = "CHANGEOPACITY_FAILED";
        const String S_STRING_TIMES = "TIMES";
        const String S_STRING_UP = "UP";
        const String S_STRING_LEAVING_TIME = "LEAVING_TIME";
        const String S_STRING_TRANSPARENCY = "TRANSPARENCY";
        const String S_STRING_TRAY = "TRAY";
        const String S_STRING_EXIT = "EXIT";

        /// <summary>
        /// Section and key names exactly as written to the INI file; a value saved under one name
        /// is only read back under that same name.
        /// </summary>
        const String S_POS = "Position";
        const String S_POS_X = "X";
        const String S_POS_Y = "Y";
        const String S_APPEARANCE = "Apperance";
        const String S_APPEARANCE_TRANSPARENCY = "Transparency";
        const String S_APPEARANCE_TRAY = "TrayIcon";
        const String S_INTERFACE = "Interface";
        const String S_INTERFACE_LANGUAGE = "Language";
        const String S_PGMINFOS = "PgmInfos";
        const String S_PGMINFOS_LEAVETIME = "LeavingTime";

        /// <summary>
        /// The counting thread, started at the end of fPrinc_Load and aborted in
        /// fPrinc_FormClosing.
        /// </summary>
        Thread myThread = null;
        /// <summary>
        /// Target time of the countdown. It is read and rolled forward by updatetime on the UI
        /// thread, and replaced by the load and change-time paths.
        /// </summary>
        DateTime leaveTime;
        /// <summary>
        /// True between a left-button press and the button release on the label, while the window
        /// follows the mouse.
        /// </summary>
        Boolean canMove;
        /// <summary>
        /// Set when the INI file did not exist, so the parse failure on its empty contents shows no
        /// message.
        /// </summary>
        Boolean justCreated;
        /// <summary>
        /// Mouse position inside the label at the moment of the press.
        /// </summary>
        int oldX, oldY;
        IniFile ini;
        /// <summary>
        /// Set from the tray setting at load. The counting thread calls HideForm on its next tick,
        /// which hides the form again and clears the flag.
        /// </summary>
        Boolean needToHide;
        /// <summary>
        /// Time of the last icon redraw; changeIcon compares its minute and second with now.
        /// </summary>
        DateTime oldTime;
        // Strings
        String curLang;
        /// <summary>
        /// Filled by loadFromXML for the current language. A string missing from the file keeps its
        /// earlier value.
        /// </summary>
        String S_MESSAGE_LOAD_FAILED;
        String S_MESSAGE_CHANGETIME_PROMPT;
        String S_MESSAGE_CHANGETIME_TITLE;
        String S_MESSAGE_CHANGETIME_FAILED;
        String S_MESSAGE_CHANGEOPACITY_PROMPT;
        String S_MESSAGE_CHANGEOPACITY_TITLE;
        String S_MESSAGE_CHANGEOPACITY_FAILED;
        String S_MESSAGE_TIMES;
        String S_MESSAGE_UP;
        String S_INTERFACE_LEAVING_TIME;
        String S_INTERFACE_TRANSPARENCY;
        String S_INTERFACE_TRAY;
        String S_INTERFACE_EXIT;



        /// <summary>
        /// True while less than a minute but more than zero remains, so the icon is redrawn each
        /// second instead of each minute.
        /// </summary>
        Boolean updateIconSec;
        // Handle of the icon last drawn for the tray, released once the next one replaces it.
        IntPtr iconHandle;

        /// <summary>
        /// Releases the icon handles that changeIcon creates with GetHicon.
        /// </summary>
        [DllImport("user32")]
        static extern Boolean DestroyIcon(IntPtr handle);


        public fPrinc()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The order here matters. Paths are made absolute before the IniFile is created and the
        /// XML is read. English strings are loaded before loadSaveValues so its failure message has
        /// text. The icon is drawn once before the thread starts.
        /// </summary>
        private void fPrinc_Load(object sender, EventArgs e)
        {
            titleToolStripMenuItem.Text += " v" + VERSION;
            // Paths are rooted at the executable's folder, not at the working directory.
            TIME_REMAINING_FILE = System.Windows.Forms.Application.StartupPath + @"\" + TIME_REMAINING_FILE;
            XML_STRINGS_FILE = System.Windows.Forms.Application.StartupPath + @"\" + XML_STRINGS_FILE;
            TopMost = true;
            // The window shrinks to the label and sits two label widths plus 20 pixels from the
            // right edge of the primary screen. For example, a 49-pixel label gives Left = screen
            // width - 118.
            Width = lTime.Width;
            Height = lTime.Height;
            Left = Screen.PrimaryScreen.Bounds.Width - 2 * (this.Width + 10);
            canMove = false;
            justCreated = false;
            needToHide = false;
            curLang = S_LANGUAGE_EN;
            updateIconSec = false;

            toolStripLanguage.Items.Add(S_LANGUAGE_EN);
            toolStripLanguage.Items.Add(S_LANGUAGE_FR);

            // On first run an empty file is created and justCreated is set, so the failed parse in
            // loadSaveValues stays silent.
            if (!System.IO.File.Exists(TIME_REMAINING_FILE))
            {
                System.IO.FileStream Fichier = new System.IO.FileStream(TIME_REMAINING_FILE, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                Fichier.Close();
                justCreated = true;
            }

            ini = new IniFile(TIME_REMAINING_FILE);


            Top = 0;
            oldX = 0;
            oldY = 0;
            oldTime = DateTime.Now;
            // Default leaving time of 16:00 today. It is kept when loading stops before the
            // LeavingTime key.
            leaveTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 16, 0, 0);
            setStrings(curLang);
            loadSaveValues(false);
            changeIcon(getTimeRemainingDate(), true);

            myThread = new Thread(counting);
            myThread.Start();
        }


        /// <summary>
        /// Only EN and FR reach loadFromXML; any other code returns false. Menu texts and curLang
        /// are updated only when loading succeeds.
        /// </summary>
        private Boolean setStrings(String Lang)
        {
            Boolean Result = false;

            switch (Lang)
            {
                case S_LANGUAGE_FR:
                    Result = loadFromXML(Lang);
                    break;

                case S_LANGUAGE_EN:
                    Result = loadFromXML(Lang);
                    break;
            }

            if (Result)
            {
                changeLeavingTimeToolStripMenuItem.Text = S_INTERFACE_LEAVING_TIME;
                setTransparencyToolStripMenuItem.Text = S_INTERFACE_TRANSPARENCY;
                iconInTrayToolStripMenuItem.Text = S_INTERFACE_TRAY;
                exitToolStripMenuItem.Text = S_INTERFACE_EXIT;

                curLang = Lang;
            }

            return Result;
        }

        /// <summary>
        /// Walks the XML once, forward only. It remembers the name of the last Language element and
        /// the last String element it passed. Each text node is copied into the field matching the
        /// String name, but only while the Language name equals Lang. Unknown names are ignored.
        /// The method returns false after any exception, such as a missing file or malformed XML,
        /// and true otherwise.
        /// </summary>
        private Boolean loadFromXML(String Lang)
        {
            XmlTextReader xmlreader = null;
            try
            {
                String elemName = "";
                String curStringName = "";
                String curAttrName = "";

                xmlreader = new XmlTextReader(XML_STRINGS_FILE);
                // With no resolver, external resources referenced by the file are not fetched.
                xmlreader.XmlResolver = null;

                while (xmlreader.Read())
                {
                    switch (xmlreader.NodeType)
                    {
                        case XmlNodeType.Element:
                            elemName = xmlreader.Name;
                            switch (elemName)
                            {
                                case S_LANGUAGE_NODE:
                                    curAttrName = xmlreader.GetAttribute(S_NAME_ATTR);
                                    break;
                                case S_MESSAGE_NODE:
                                case S_INTERFACE_NODE:
                                    break;
                                case S_STRING_NODE:
                                    curStringName = xmlreader.GetAttribute(S_NAME_ATTR);
                                    break;
                            }
                            break;

                        case XmlNodeType.Text:
                            // Texts under another language are skipped. The Language name stays in
                            // force until the next Language element.
                            if (curAttrName != Lang)
                                break;
                            switch (curStringName)
                            {
                                case S_STRING_LOAD_FAILED:
                                    S_MESSAGE_LOAD_FAILED = xmlreader.Value;
                                    break;
                                case S_STRING_CHANGETIME_PROMPT:
                                    S_MESSAGE_CHANGETIME_PROMPT = xmlreader.Value;
                                    break;
                                case S_STRING_CHANGETIME_TITLE:
                                    S_MESSAGE_CHANGETIME_TITLE = xmlreader.Value;
                                    break;
                                case S_STRING_CHANGETIME_FAILED:
                                    S_MESSAGE_CHANGETIME_FAILED = xmlreader.Value;
                                    break;
                                case S_STRING_CHANGEOPACITY_PROMPT:
                                    S_MESSAGE_CHANGEOPACITY_PROMPT = xmlreader.Value;
                                    break;
                                case S_STRING_CHANGEOPACITY_TITLE:
                                    S_MESSAGE_CHANGEOPACITY_TITLE = xmlreader.Value;
                                    break;
                                case S_STRING_CHANGEOPACITY_FAILED:
                                    S_MESSAGE_CHANGEOPACITY_FAILED = xmlreader.Value;
                                    break;
                                case S_STRING_TIMES:
                                    S_MESSAGE_TIMES = xmlreader.Value;
                                    break;
                                case S_STRING_UP:
                                    S_MESSAGE_UP = xmlreader.Value;
                                    break;
                                case S_STRING_LEAVING_TIME:
                                    S_INTERFACE_LEAVING_TIME = xmlreader.Value;
                                    break;
                                case S_STRING_TRANSPARENCY:
                                    S_INTERFACE_TRANSPARENCY = xmlreader.Value;
                                    break;
                                case S_STRING_TRAY:
                                    S_INTERFACE_TRAY = xmlreader.Value;
                                    break;
                                case S_STRING_EXIT:
                                    S_INTERFACE_EXIT = xmlreader.Value;
                                    break;
                            }
                            break;

                        case XmlNodeType.Attribute:

                            break;

                        case XmlNodeType.EndElement:

                            break;
                    }
                }
                return true;
            }
            catch (Exception loadException)
            {
                Console.Out.Write(loadException.StackTrace);
                return false;
            }
            finally
            {
                // The strings file is closed whether or not it was read to the end.
                if (xmlreader != null)
                    xmlreader.Close();
            }
        }



        /// <summary>
        /// Runs until the thread is aborted in fPrinc_FormClosing. With a 950 ms pause the label is
        /// refreshed slightly more often than once a second.
        /// </summary>
        void counting()
        {
            while (Thread.CurrentThread.IsAlive)
            {
                if (needToHide)
                {
                    HideForm();
                }
                updatetime();

                Thread.Sleep(950);
            }


        }

        private delegate void HideFormCallback();

        private delegate void updateTimeCallback();

        /// <summary>
        /// Called from the counting thread, it re-enters itself on the UI thread through a
        /// synchronous Invoke, so leaveTime and the controls are touched there. It applies the day
        /// rollover, then the label, then an icon update that is forced only when the date moved.
        /// </summary>
        private void updatetime()
        {
            if (lTime.InvokeRequired)
            {
                Invoke(new updateTimeCallback(updatetime));
                return;
            }
            else
            {
                Boolean updateDate = false;
                // CompareTo <= 0 means the 8-hour offset is no larger than the time elapsed since
                // leaveTime.
                if ((CHANGE_DATE_OFFSET.CompareTo(System.DateTime.Now.Subtract(leaveTime)) <= 0))
                {
                    leaveTime = new DateTime(leaveTime.Ticks + ADD_DATE_DAY.Ticks);
                    updateDate = true;
                }

                lTime.Text = getTimeRemainingString();
                changeIcon(getTimeRemainingDate(), updateDate);
            }
        }

        private String getTimeRemainingString()
        {
            DateTime result;
            // The remaining span is turned into a DateTime counted from tick zero so it can be
            // formatted as a clock. Example: 2 h 5 min left prints as "02:05:00", and 30 h as
            // "30:00:00". Past the leaving time it shows "00:00:00".
            if (leaveTime.CompareTo(DateTime.Now) > 0)
                result = new DateTime(leaveTime.Subtract(DateTime.Now).Ticks);
            else
                result = new DateTime(0);
            return String.Format(TIME_FORMAT, result.Ticks / TimeSpan.TicksPerHour, result);
        }

        /// <summary>
        /// Same clamp as getTimeRemainingString, but it returns the DateTime itself, whose Ticks,
        /// Minute and Second changeIcon reads.
        /// </summary>
        private DateTime getTimeRemainingDate()
        {
            if (leaveTime.CompareTo(DateTime.Now) > 0)
                return new DateTime(leaveTime.Subtract(DateTime.Now).Ticks);
            else
                return new DateTime(0);
        }


        /// <summary>
        /// Close raises fPrinc_FormClosing, which stops the thread and saves the settings.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {

            Close();
        }

        /// <summary>
        /// The counting thread is stopped before the settings are written, so no further tick runs
        /// updatetime while the form closes.
        /// </summary>
        private void fPrinc_FormClosing(object sender, FormClosingEventArgs e)
        {
            myThread.Abort();
            myThread = null;
            loadSaveValues(true);
            // The tray icon is taken down before the form goes, as Mono otherwise removes it again
            // from its finalizer at exit and crashes there.
            niIcon.Visible = false;
        }

        /// <summary>
        /// Saving writes six values. Loading reads them in a fixed order inside one try, so the
        /// first missing or unparsable value skips all later ones. For example, an empty X value
        /// leaves Y, opacity, tray mode, language and leaving time at their defaults. The language
        /// is applied after the try in both cases.
        /// </summary>
        private void loadSaveValues(Boolean save)
        {
            // Save to the file
            if (save)
            {
                ini.IniWriteValue(S_POS, S_POS_X, Left.ToString());
                ini.IniWriteValue(S_POS, S_POS_Y, Top.ToString());
                // Opacity is stored as a percentage, for example 0.8 becomes "80".
                ini.IniWriteValue(S_APPEARANCE, S_APPEARANCE_TRANSPARENCY, (Opacity * 100).ToString());
                ini.IniWriteValue(S_APPEARANCE, S_APPEARANCE_TRAY, niIcon.Visible.ToString());
                ini.IniWriteValue(S_INTERFACE, S_INTERFACE_LANGUAGE, curLang);
                ini.IniWriteValue(S_PGMINFOS, S_PGMINFOS_LEAVETIME, leaveTime.ToString(DATETIME_FORMAT));
            }
            // Load from the file
            else
            {
                try
                {
                    Left = int.Parse(ini.IniReadValue(S_POS, S_POS_X));
                    Top = int.Parse(ini.IniReadValue(S_POS, S_POS_Y));
                    double opacity = double.Parse(ini.IniReadValue(S_APPEARANCE, S_APPEARANCE_TRANSPARENCY));
                    // A stored value outside 25 to 100 is ignored and the current opacity is kept.
                    if ((opacity >= 25) && (opacity <= 100))
                        Opacity = opacity / 100;
                    needToHide = Boolean.Parse(ini.IniReadValue(S_APPEARANCE, S_APPEARANCE_TRAY));
                    // Any text from the file is accepted here. setStrings ignores unknown codes,
                    // and the switch below falls back to index 0.
                    curLang = ini.IniReadValue(S_INTERFACE, S_INTERFACE_LANGUAGE);
                    leaveTime = DateTime.Parse(ini.IniReadValue(S_PGMINFOS, S_PGMINFOS_LEAVETIME));
                    // Called before the form is first shown. The needToHide flag lets the thread
                    // hide the form again afterwards.
                    showHideForm(needToHide);
                }
                catch (Exception)
                {
                    if (!justCreated)
                    {
                        MessageBox.Show(S_MESSAGE_LOAD_FAILED);
                    }
                }
                // Runs outside the try, so the language is applied even after a failed load.
                setStrings(curLang);
                switch (curLang)
                {
                    case S_LANGUAGE_EN:
                        // Changing SelectedIndex raises toolStripLanguage_SelectedIndexChanged,
                        // which reloads the strings and forces an icon redraw.
                        toolStripLanguage.SelectedIndex = 0;
                        break;
                    case S_LANGUAGE_FR:
                        toolStripLanguage.SelectedIndex = 1;
                        break;
                    default:
                        toolStripLanguage.SelectedIndex = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// The prompt is prefilled with the current leaving time. Cancel or Ignore leaves it
        /// unchanged. Any text DateTime.Parse accepts is taken; on a parse failure a message is
        /// shown and the old value stays.
        /// </summary>
        private void changeLeavingTimeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InputBoxResult RESULT = InputBox.Show(S_MESSAGE_CHANGETIME_PROMPT, S_MESSAGE_CHANGETIME_TITLE, leaveTime.ToString(DATETIME_FORMAT));
            if ((RESULT.ReturnCode == DialogResult.Cancel) || (RESULT.ReturnCode == DialogResult.Ignore))
                return;
            else
            {
                try
                {
                    leaveTime = DateTime.Parse(RESULT.Text);
                    // Forced so the tray shows the new remaining time at once, without waiting for
                    // the minute to change.
                    changeIcon(getTimeRemainingDate(), true);
                }
                catch (Exception)
                {
                    MessageBox.Show(S_MESSAGE_CHANGETIME_FAILED);
                }
            }
        }

        /// <summary>
        /// Only the left button starts a drag, and the press point inside the label is remembered.
        /// </summary>
        private void lTime_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                canMove = true;
                oldX = e.X;
                oldY = e.Y;
            }
        }

        private void lTime_MouseUp(object sender, MouseEventArgs e)
        {
            canMove = false;
        }

        private void lTime_MouseMove(object sender, MouseEventArgs e)
        {
            if (canMove)
            {
                // The label moves with the window, so the offset from the press point is the step.
                // Example: pressed at X 10 and moved to X 14, Left grows by 4, and the mouse is
                // then back at X 10 inside the label.
                Left -= (oldX - e.X);
                Top -= (oldY - e.Y);
            }
        }

        /// <summary>
        /// Shown and entered as a percentage. Example: "60" sets Opacity to 0.6. Values outside 25
        /// to 100 and unparsable text show the failure message and keep the old opacity.
        /// </summary>
        private void setTransparencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            double opacitytmp = Opacity * 100;
            InputBoxResult RESULT = InputBox.Show(S_MESSAGE_CHANGEOPACITY_PROMPT, S_MESSAGE_CHANGEOPACITY_TITLE, opacitytmp.ToString());
            if ((RESULT.ReturnCode == DialogResult.Cancel) || (RESULT.ReturnCode == DialogResult.Ignore))
                return;
            else
            {
                try
                {
                    opacitytmp = double.Parse(RESULT.Text);
                    if ((opacitytmp >= 25) && (opacitytmp <= 100))
                    {
                        Opacity = opacitytmp / 100;
                    }
                    else
                    {
                        MessageBox.Show(S_MESSAGE_CHANGEOPACITY_FAILED);
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show(S_MESSAGE_CHANGEOPACITY_FAILED);
                }
            }
        }

        private void iconInTrayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The Checked mark is set only by showHideForm and means tray mode, so a click asks
            // for the opposite state.
            showHideForm(!iconInTrayToolStripMenuItem.Checked);
        }

        private void niIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A left click shows the remaining time in a balloon, with a 1000 ms timeout
                // requested.
                niIcon.BalloonTipText = getTimeRemainingString();
                niIcon.ShowBalloonTip(1000);
            }
        }

        /// <summary>
        /// In tray mode the icon is shown and the window hidden. The redraw is forced because
        /// unforced redraws are skipped while the icon is hidden, so its image may be stale.
        /// </summary>
        private void showHideForm(Boolean hide)
        {
            iconInTrayToolStripMenuItem.Checked = hide;
            if (hide)
            {
                niIcon.Visible = true;
                this.Hide();
                changeIcon(getTimeRemainingDate(), true);
            }
            else
            {
                niIcon.Visible = false;
                this.Show();
            }
        }

        private void HideForm()
        {
            if (lTime.InvokeRequired)
            {
                // Reached from the counting thread. It re-enters itself on the UI thread, and
                // clearing needToHide there makes the hide happen only once.
                this.Invoke(new HideFormCallback(HideForm));
                return;
            }
            else
            {
                this.Hide();
                needToHide = false;
            }
        }


        /// <summary>
        /// Redraws when forced, when the minute changed while the icon is visible, or when the
        /// second changed during the final minute while the icon is visible. The &amp;&amp;
        /// conditions bind before the ||.
        /// </summary>
        private void changeIcon(DateTime time, Boolean forceShow)
        {
            if ((forceShow) || (oldTime.Minute != DateTime.Now.Minute) && (niIcon.Visible) ||
                ((updateIconSec) && (oldTime.Second != DateTime.Now.Second) && (niIcon.Visible)))
            {

                oldTime = DateTime.Now;
                // Hours are counted in total from the ticks. Example: 2 h 05 min left draws "02:"
                // on top and "05" below.
                String h = String.Format(TIME_ICON_HOUR_FORMAT, time.Ticks / TimeSpan.TicksPerHour);
                String m = time.ToString(TIME_ICON_MIN_FORMAT);
                // A fresh copy of the base icon is taken each time, so earlier text is not drawn
                // over.
                ResourceManager rm = new ResourceManager(typeof(fPrinc));
                Bitmap b = ((Icon)rm.GetObject("niIcon.Icon")).ToBitmap();
                // instantiating the graphic object passing the Bitmap object.
                Graphics g = Graphics.FromImage(b);
                StringFormat drawFormat = new StringFormat();
                System.Drawing.Font drawFont;
                System.Drawing.SolidBrush drawBrush;
                // Drawing Method
                if (time.Ticks < TimeSpan.TicksPerMinute)
                {
                    // Under a minute the text is red. At zero, which includes every time past
                    // leaving, the two language strings are drawn small and per-second redraws
                    // stop. Otherwise the seconds are drawn large, for example "45".
                    drawBrush = new System.Drawing.SolidBrush(Color.Red);
                    if (time.Second == 0)
                    {
                        updateIconSec = false;
                        drawFont = new System.Drawing.Font("Arial", 5, FontStyle.Bold);
                        g.DrawString(S_MESSAGE_TIMES, drawFont, drawBrush, 0, 0, drawFormat);
                        g.DrawString(S_MESSAGE_UP, drawFont, drawBrush, 4, 7, drawFormat);
                    }
                    else
                    {
                        updateIconSec = true;
                        drawFont = new System.Drawing.Font("Arial", 9, FontStyle.Bold);
                        g.DrawString(time.ToString(TIME_ICON_SEC_FORMAT), drawFont, drawBrush, 0, 0, drawFormat);
                    }
                }
                else
                {
                    // One minute or more left: hours and minutes in blue, with per-second redraws
                    // turned off.
                    updateIconSec = false;
                    drawFont = new System.Drawing.Font("Arial", 7, FontStyle.Bold);
                    drawBrush = new System.Drawing.SolidBrush(Color.Blue);
                    g.DrawString(h, drawFont, drawBrush, 0, 0, drawFormat);
                    g.DrawString(m, drawFont, drawBrush, 5, 7, drawFormat);
                }
                // Dispose of the objects
                drawFont.Dispose();
                drawBrush.Dispose();
                g.Dispose();

                // A new icon handle is made on every redraw; the bitmap and the previous handle
                // are released once the tray holds the new one.
                IntPtr handle = b.GetHicon();
                niIcon.Icon = Icon.FromHandle(handle);
                b.Dispose();
                if (iconHandle != IntPtr.Zero)
                    DestroyIcon(iconHandle);
                iconHandle = handle;
            }
        }

        private void niIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicking the tray icon brings the window back and hides the icon.
            showHideForm(false);
        }

        private void toolStripLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected item text is "EN" or "FR". The icon is redrawn because its time-up text
            // depends on the language, and the menu is closed afterwards.
            setStrings(toolStripLanguage.Items[toolStripLanguage.SelectedIndex].ToString());
            changeIcon(getTimeRemainingDate(), true);
            menu.Close();
        }

    }
}
