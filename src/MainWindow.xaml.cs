/*
 * Main window of the recorder. On load it prepares the settings with defaults and applies the
 * window options, then opens Settings for a new user. It also warns when disk space is low and
 * starts processing of recordings left in the folder. Its buttons open the Settings and search
 * windows, with Settings behind an optional password. Closing asks first while recordings still
 * wait. Every handler swallows its exceptions, so a failing step leaves the window open.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace ZalroNo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // checkReg has to come first, because the GetKey calls below read the values it
                // writes on a first start.
                Globals.checkReg();
                if (Globals.GetKey("AlwaysTop") == "1") { this.Topmost = true; }
                if (Globals.GetKey("Minimized") == "1") { this.WindowState = WindowState.Minimized; }
                // A new user chooses the recording folder and devices first
                if (Globals.firstRun) { new Settings().ShowDialog(); }
                try
                {
                    string drive = Path.GetPathRoot(Globals.GetKey("Folder"));
                    // Convert.ToInt64 makes the product a long: MinSpace 5 gives 5 × 1024³ =
                    // 5368709120 bytes, which is past the int range. The inner catch means a
                    // MinSpace that isn't a number still lets ProcessOrphans run.
                    if (Globals.GetTotalFreeSpace(drive) < Convert.ToInt64(Globals.GetKey("MinSpace")) * 1024 * 1024 * 1024)
                    {
                        MessageBox.Show(this, "Less than " + Globals.GetKey("MinSpace") + " GB of free space is left on " + drive);
                    }
                }
                catch { }
                Globals.ProcessOrphans();
            }
            catch { }
        }

        private void settingsButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Once the modal SettingsLogin sets settingPWGood, later clicks skip the prompt
                // for the rest of the session.
                if (Globals.GetKey("LockSettings") == "1" && !Globals.settingPWGood)
                {
                    new SettingsLogin().ShowDialog();
                    if (!Globals.settingPWGood) { return; }
                }
                new Settings().Show();
            }
            catch { }
        }

        private void searchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                new SearchSpeech().Show();
            }
            catch { }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                int waiting = Globals.FiletoProcess();
                if (waiting > 0 && MessageBox.Show(this, waiting + " recordings still wait for processing. Close anyway?",
                        this.Title, MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
            }
            catch { }
        }
    }
}
