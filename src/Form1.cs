/*
 * Lets the user pick a backup zip and enter a unit's address and login, then runs the upgrade on a
 * pool thread. The worker processes the backup, runs the upgrade with a log handler attached, and
 * turns any exception into a log line. Controls are touched only on the UI thread, so the worker
 * reaches them through BeginInvoke.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace cinema_series3_upgrade
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            if (this.openFileDialogBackup.ShowDialog(this) == DialogResult.OK)
            {
                this.textBoxBackup.Text = this.openFileDialogBackup.FileName;
            }
        }

        /// <summary>
        /// Reads the backup and upgrades the unit off the UI thread, so that the log fills as the
        /// steps run. Upgrade stays disabled until the work ends.
        /// </summary>
        private void buttonUpgrade_Click(object sender, EventArgs e)
        {
            // The fields are read here, on the UI thread, because the task below runs on a pool
            // thread where controls must not be touched; the lambda captures these copies.
            String pathToBackup = this.textBoxBackup.Text;
            String ipAddress = this.textBoxIpAddress.Text;
            String username = this.textBoxUsername.Text;
            String password = this.textBoxPassword.Text;
            // Disabled before the task starts, so a second click cannot start another upgrade
            // while this one runs.
            this.buttonUpgrade.Enabled = false;
            Task.Run(() =>
            {
                try
                {
                    Series3Backup series3Backup = new Series3Backup(pathToBackup);
                    series3Backup.Process();
                    using (Series4Upgrade series4Upgrade = new Series4Upgrade(ipAddress, username, password))
                    {
                        // Series4Upgrade raises this event from the worker thread, which is why
                        // AppendToLog marshals to the UI thread.
                        series4Upgrade.AppendToLog += this.AppendToLog;
                        series4Upgrade.DoUpgrade(series3Backup);
                    }
                }
                catch (Exception ex)
                {
                    // A failure in any step ends the run, skips the later steps, and shows only
                    // the exception's message.
                    this.AppendToLog(ex.Message);
                }
                // Reached after both success and failure, so the button always comes back;
                // BeginInvoke is used because this still runs on the pool thread.
                this.BeginInvoke((Action)(() => this.buttonUpgrade.Enabled = true));
            });
        }

        private void AppendToLog(String text)
        {
            // BeginInvoke queues the append on the UI thread and returns without waiting, so the
            // worker is never held up by the UI.
            this.BeginInvoke((Action)(() => this.textBoxLog.AppendText(text + Environment.NewLine)));
        }
    }
}
