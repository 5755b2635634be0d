/*
 * Lets the user view and change the stored settings, each kept as a string under a named key
 * through Globals. Window_Loaded fills the device, spacing and language lists and then copies each
 * stored value onto its control. After that, each change handler writes its new value straight
 * back under its key, so there is no separate save step. Checkbox settings are stored as "1" or
 * "0". When Globals.usingPolicy is set, the window disables the device lists, the spacing list,
 * the folder button and five of the checkboxes.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Concurrent;
using System.Diagnostics;
using CSCore.CoreAudioAPI;
using CSCore.SoundIn;
using DR;
using System.Reflection;
using System.Xml.Serialization;

namespace ZalroNo
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {
        public Settings()
        {
            InitializeComponent();
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                loadMics();
                loadSpeakers();
                try
                {
                    // When the stored device name is not among the active devices, nothing is
                    // selected after loading, so each list falls back to its first entry.
                    if (micCombo.SelectedIndex == -1) { micCombo.SelectedIndex = 0; }
                    if (speakCombo.SelectedIndex == -1) { speakCombo.SelectedIndex = 0; }
                }
                catch { }
                try
                {
                    spaceCombo.Items.Clear();
                    // Offers 5 to 49 inclusive. A stored MinSpace that is not one of these strings
                    // leaves nothing selected.
                    for (int i = 5; i < 50; i++)
                    {
                        spaceCombo.Items.Add(i.ToString());
                    }
                    spaceCombo.SelectedItem = Globals.GetKey("MinSpace");
                }
                catch { }
                try
                {
                    // Fixed language codes; the stored SpeechLang is selected only if it equals
                    // one of them.
                    speechLang.Items.Clear();
                    speechLang.Items.Add("en-us");
                    speechLang.Items.Add("en-gb");
                    speechLang.Items.Add("de-de");
                    speechLang.Items.Add("es-es");
                    speechLang.Items.Add("fr-fr");
                    speechLang.Items.Add("it-it");
                    speechLang.Items.Add("zh-cn");
                }
                catch { }
                folderText.Text = Globals.GetKey("Folder");
                setCheckBox(ref autoRecord, "AutoRecord");
                setCheckBox(ref startMin, "Minimized");
                setCheckBox(ref recAlerts, "RecAlerts");
                setCheckBox(ref alwaysTop, "AlwaysTop");
                setCheckBox(ref showMin, "ShowMin");
                setCheckBox(ref speechEnabled, "SpeechToText");
                try
                {
                    // The password is kept base64-encoded under SettingsPassword, the same form
                    // SettingsLogin decodes when checking an entry.
                    settingsPassword.Password = Dlib.base64Decode(Globals.GetKey("SettingsPassword"));
                    if (Globals.GetKey("LockSettings") == "1") { pwCheckBox.IsChecked = true; }
                }
                catch { }
                speechKey.Text = Globals.GetKey("SpeechKey");
                speechLang.SelectedItem = Globals.GetKey("SpeechLang");
                try { verText.Text = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion; } catch { }
                try // Group Policy disables editing
                {
                    // Only the two device lists, spacing, the folder button and the first five
                    // checkboxes are locked. The speech settings, the lock checkbox and the
                    // password stay editable.
                    if (Globals.usingPolicy)
                    {
                        this.Title = "Settings - Group Policy In Effect";
                        micCombo.IsReadOnly = true;
                        speakCombo.IsReadOnly = true;
                        spaceCombo.IsReadOnly = true;

                        micCombo.IsEnabled = false;
                        speakCombo.IsEnabled = false;
                        spaceCombo.IsEnabled = false;

                        autoRecord.IsEnabled = false;
                        startMin.IsEnabled = false;
                        recAlerts.IsEnabled = false;
                        alwaysTop.IsEnabled = false;
                        showMin.IsEnabled = false;

                        chooseFolderButton.IsEnabled = false;
                    }
                }
                catch { }
            }
            catch { }
        }

        void loadMics()
        {
            try
            {
                micCombo.Items.Clear();
                using (WasapiCapture capture = new WasapiCapture())
                {
                    // Only active capture endpoints are listed. Each name is cut at its first
                    // comma, e.g. 'Headset, USB' becomes 'Headset', so InputDevice is stored and
                    // matched in that shortened form.
                    foreach (MMDevice capDevice in new MMDeviceEnumerator().EnumAudioEndpoints(DataFlow.Capture, DeviceState.Active))
                    {
                        try
                        {
                            micCombo.Items.Add(capDevice.FriendlyName.Split(',')[0]);
                        }
                        catch { }
                    }
                    // Selection happens after the list is filled, so a stored name absent from the
                    // active devices selects nothing.
                    micCombo.SelectedItem = Globals.GetKey("InputDevice");
                }
            }
            catch { }
        }

        void loadSpeakers()
        {
            try
            {
                speakCombo.Items.Clear();
                using (WasapiCapture capture = new WasapiCapture())
                {
                    // Same steps as loadMics but for active render endpoints, matched against
                    // OutputDevice.
                    foreach (MMDevice renderDevice in new MMDeviceEnumerator().EnumAudioEndpoints(DataFlow.Render, DeviceState.Active))
                    {
                        try
                        {
                            speakCombo.Items.Add(renderDevice.FriendlyName.Split(',')[0]);
                        }
                        catch { }
                    }
                    speakCombo.SelectedItem = Globals.GetKey("OutputDevice");
                }
            }
            catch { }
        }

        private void micCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // With no selection, SelectedItem is null; the exception is swallowed and the
                // stored device is left as it was.
                Globals.SetKey("InputDevice", micCombo.SelectedItem.ToString());
            }
            catch { }
        }

        private void speakCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Globals.SetKey("OutputDevice", speakCombo.SelectedItem.ToString());
            }
            catch { }
        }

        private void chooseFolderButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string path = fbd.SelectedPath;
                    // Keeps the stored folder ending in a backslash, e.g. D:\Calls becomes
                    // D:\Calls\.
                    if (!path.EndsWith("\\")) { path += "\\"; }
                    folderText.Text = path;
                    Globals.SetKey("Folder", path);
                }
            }
            catch { }
        }

        /// <summary>
        /// A returned value of "1" checks the box; any other value clears it.
        /// </summary>
        private void setCheckBox(ref CheckBox cb, String keyname)
        {
            try
            {
                if (Globals.GetKey(keyname) == "1") { cb.IsChecked = true; } else { cb.IsChecked = false; }
            }
            catch { }
        }

        private void wanCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // One handler serves the six setting checkboxes. It identifies the box by its Name
                // and writes "1" when checked and "0" otherwise, so the same code also records
                // unchecking. Names not listed fall through and change nothing.
                CheckBox cb = e.OriginalSource as CheckBox;
                if (cb == null) { return; }
                switch (cb.Name)
                {
                    case "autoRecord":
                        if (cb.IsChecked == true)
                        {
                            Globals.SetKey("AutoRecord", "1");
                        }
                        else
                        {
                            Globals.SetKey("AutoRecord", "0");
                        }
                        break;
                    // Control names and keys differ here: startMin stores Minimized, and further
                    // down speechEnabled stores SpeechToText.
                    case "startMin":
                        if (cb.IsChecked == true)
                        {
                            Globals.SetKey("Minimized", "1");
                        }
                        else
                        {
                            Globals.SetKey("Minimized", "0");
                        }
                        break;
                    case "recAlerts":
                        if (cb.IsChecked == true)
                        {
                            Globals.SetKey("RecAlerts", "1");
                        }
                        else
                        {
                            Globals.SetKey("RecAlerts", "0");
                        }
                        break;
                    case "alwaysTop":
                        if (cb.IsChecked == true)
                        {
                            Globals.SetKey("AlwaysTop", "1");
                        }
                        else
                        {
                            Globals.SetKey("AlwaysTop", "0");
                        }
                        break;
                    case "showMin":
                        if (cb.IsChecked == true)
                        {
                            Globals.SetKey("ShowMin", "1");
                        }
                        else
                        {
                            Globals.SetKey("ShowMin", "0");
                        }
                        break;
                    case "speechEnabled":
                        if (cb.IsChecked == true)
                        {
                            Globals.SetKey("SpeechToText", "1");
                        }
                        else
                        {
                            Globals.SetKey("SpeechToText", "0");
                        }
                        break;
                }
            }
            catch { }
        }

        private void spaceCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Stores the chosen spacing as its text, e.g. "15".
                Globals.SetKey("MinSpace", spaceCombo.SelectedItem.ToString());
            }
            catch { }
        }

        private void updateButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs updater.exe from the directory of the running executable, passing the
                // check-now switch.
                Process.Start(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\updater.exe", " /checknow");
            }
            catch { }
        }

        private void speechLang_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // This handler and speechLang_SelectionChanged both write SpeechLang; the text
                // path stores whatever was typed, even a code not in the list.
                Globals.SetKey("SpeechLang", speechLang.Text);
            }
            catch { }
        }

        private void speechKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Each edit stores the whole current key text.
                Globals.SetKey("SpeechKey", speechKey.Text);
            }
            catch { }
        }

        private void speechLang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Globals.SetKey("SpeechLang", speechLang.SelectedItem.ToString());
            }
            catch { }
        }

        private void getKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the speech API key page with the default handler.
                System.Diagnostics.Process.Start("https://www.microsoft.com/cognitive-services/en-us/speech-api");
            }
            catch { }
        }

        private void webButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the product web page with the default handler.
                System.Diagnostics.Process.Start("http://www.callrecorder-vendor.example/lync");
            }
            catch { }
        }

        private void pwCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Window_Loaded reads LockSettings back and ticks this box only when it is "1".
                Globals.SetKey("LockSettings", "1");
            }
            catch { }
        }

        private void pwCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                Globals.SetKey("LockSettings", "0");
            }
            catch { }
        }

        private void settingsPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Writes on every change, encoding with Dlib.base64Encode so it pairs with the
            // base64Decode used when loading and unlocking.
            Globals.SetKey("SettingsPassword", Dlib.base64Encode(settingsPassword.Password));
        }
    }
}
