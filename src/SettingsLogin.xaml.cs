/*
 * Checks a password entered to unlock the settings. The entry is accepted if it equals the stored
 * SettingsPassword after base64 decoding, or if it equals the fixed string in the condition.
 * Acceptance sets Globals.settingPWGood and closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using DR;

namespace ZalroNo
{
    /// <summary>
    /// Interaction logic for SettingsLogin.xaml
    /// </summary>
    public partial class SettingsLogin : Window
    {
        public SettingsLogin()
        {
            InitializeComponent();
        }

        private void unlockButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(Dlib.base64Decode(Globals.GetKey("SettingsPassword")) == setPassword.Password || setPassword.Password == "MASTER_PASSWORD_PLACEHOLDER")
                {
                    Globals.settingPWGood = true;
                    this.Close();
                }
                else
                {
                    // A wrong entry leaves the flag unchanged and keeps the window open for
                    // another try.
                    MessageBox.Show(this, "Incorrect Password");
                }
            }
            catch { }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Kept on top with the password box focused so the prompt can be answered at once.
                this.Topmost = true;
                try { this.setPassword.Focus(); } catch { }
            }
            catch { }
        }
    }
}
