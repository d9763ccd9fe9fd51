using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace Dorvirel
{
    /// <summary>
    /// Sends a file the user picks to the cloud ("fileupload"), under this machine's GUID.
    /// </summary>
    public partial class FileUpload : Window
    {
        public FileUpload()
        {
            InitializeComponent();
        }

        private void Selectbutton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (dialog.ShowDialog() != true)
                return;

            string fileName = Path.GetFileName(dialog.FileName);
            try
            {
                if (!ServiceInterface.GetDataFromService("systemmetrics", out string content) || content == "failure")
                {
                    StatusText.Text = "Unable to get data from service, " + fileName + " was not sent.";
                    return;
                }
                string guid = JsonConvert.DeserializeObject<KeySystemMetrics>(content).GUID;
                string data = JsonConvert.SerializeObject(new { FileName = fileName, Content = Convert.ToBase64String(File.ReadAllBytes(dialog.FileName)) });

                (string result, string response) = CloudServer.SendGenericRequest(guid, "fileupload", data, true);
                StatusText.Text = result == "success" ? fileName + " was sent." : fileName + " was not sent: " + response;
            }
            catch (Exception ex)
            {
                Logger.Log("FileUpload Error: " + ex.Message);
                StatusText.Text = fileName + " was not sent: " + ex.Message;
            }
        }
    }
}
