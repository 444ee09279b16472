/*
 * Updates the installed app when the form loads: it stops running PingPlayer processes, downloads
 * engage.zip from the Host setting over HTTP, unpacks it over the working directory, then
 * relaunches PingPlayer.exe and exits. Download or extraction failures are only logged, so the
 * relaunch happens either way.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Threading;
using Ionic.Zip;
using System.IO;
using PingPlayer;
using System.Diagnostics;

namespace Updater
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Appends a timestamped line to log.txt in the working directory, falling back to a dialog
        /// with the error if the write fails.
        /// </summary>
        private void Log(string m)
        {
            try
            {
                File.AppendAllText(Environment.CurrentDirectory + "\\log.txt", DateTime.Now + " - " + m + "\r\n");
            }
            catch (Exception e)
            {
                MessageBox.Show(m + " (" + e.Message + ")");
            }
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    // Running copies are stopped because their files are overwritten below; a
                    // failure here is shown but does not halt the update.
                    foreach (Process p in Process.GetProcessesByName("PingPlayer"))
                    {
                        p.Kill(); //kill the old one
                    }
                }
                catch (Exception e2)
                {
                    MessageBox.Show(e2.Message);
                }

                // Kill does not wait for the process to exit, so this pause gives it time before
                // files are replaced.
                Thread.Sleep(2500);
                Console.WriteLine("Updating Engage Windows App");
                var wc = new WebClient();
                wc.DownloadFile("http://" + PingProperties.Instance.Get("Host") + "/engage.zip", Environment.CurrentDirectory + "\\engage.zip");

                Thread.Sleep(2500);
                if (File.Exists(Environment.CurrentDirectory + "\\engage.zip"))
                {

                    using (ZipFile zip = ZipFile.Read(Environment.CurrentDirectory + "\\engage.zip"))
                    {
                        // Existing files with the same names are replaced without prompting.
                        zip.ExtractAll(Environment.CurrentDirectory, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
            }
            catch (Exception e1)
            {
                Log("error extracting: " + e1.Message + "\r\n" + e1.StackTrace);
            }

            // Starts whatever PingPlayer.exe is now in the folder, updated or not.
            Process.Start(Environment.CurrentDirectory + "\\PingPlayer.exe");
            Environment.Exit(0);
        }
    }
}
