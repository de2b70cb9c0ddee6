/*
 * Downloads an update installer while showing a modal progress dialog, then hands the file to the
 * operating system and quits the app. Download starts the flow and subscribes to the Downloader
 * events. Progress events update the dialog, and completion either opens the file or deletes the
 * partial one. Cancel aborts the download and resumes the current version. _isProcessed marks a
 * download in flight so that OnDisable can stop it.
 */
using Core.Activation;
using Data;
using Default;
using Default.Core;
using Default.Data;
using Localization;
using Networking;
using System.IO;
using System.Threading;
using UnityEngine;
using Utilities;
using Application = UnityEngine.Application;

namespace Core
{
    public class Updater : Singleton<Updater>
    {
        private Downloader _downloader;
        private string _description;
        private string _path;
        private bool _isProcessed;

        public void Download()
        {
            _isProcessed = true;

            _description = $"{LocalizationSettings.GetLocalizedString("Downloading version")}: {AppData.UpdateVersion}";
            ModalDialogBox.Instance.Show(
                LocalizationSettings.GetLocalizedString("Update has been deteced"),
                _description,
                ModalDialogBoxIcon.Loading,
                ModalDialogBoxButtons.Cancel,
                Cancel);
            ModalDialogBox.Instance.SetLoadingDescription(_description, 0);

            // The local file name is the last segment of the update URL; for example, a URL ending
            // in /setup.exe is saved as PathData.Update plus setup.exe.
            _path = PathData.Update + Path.GetFileName(ApiData.UpdateUrl);
            _downloader = new Downloader();
            _downloader.DownloadCompleted += OnDownloadCompleted;
            _downloader.ProgressChanged += OnProgressChanged;
            // No token is used here, because cancelling goes through CancelDownloadingFile
            // instead.
            _downloader.DownloadFileAsync(ApiData.UpdateUrl, _path, CancellationToken.None);
        }

        private void OnProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            ModalDialogBox.Instance.SetLoadingDescription(_description, e.ProgressPercentage);
        }

        private void OnDownloadCompleted(System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // Only the completion handler is detached; the progress handler stays on this
            // Downloader, which is replaced on the next Download call.
            _downloader.DownloadCompleted -= OnDownloadCompleted;

            // On an error the app resumes the current version here, and the else branch below also
            // deletes the partial file.
            if(e.Error != null)
            {
                ActivationController.instance.ContinueWithCurrentVersion(true);
            }
            
            if(!e.Cancelled && e.Error == null)
            {
                OpenDownloadedFile();
            }
            else
            {
                // This branch runs for both cancelled and failed downloads, so a partial file does
                // not stay at _path.
                if(File.Exists(_path))
                    File.Delete(_path);
            }

            _isProcessed = false;
        }

        /// <summary>
        /// This is wired to the dialog's Cancel button. The bus event leads to
        /// ActivationController.ContinueWithCurrentVersion(true), the same call made on a download
        /// error.
        /// </summary>
        private void Cancel()
        {
            ModalDialogBox.Instance.SetLoadingDescription(_description, LocalizationSettings.GetLocalizedString("Cancel"));
            _downloader.CancelDownloadingFile();
            MessageBus.Instance.onContinueWithCurrentVersion?.Invoke();
        }

        private void OpenDownloadedFile()
        {
            ModalDialogBox.Instance.SetLoadingDescription(_description, LocalizationSettings.GetLocalizedString("Updating has finished"));
            // Application.OpenURL with a local file path asks the OS to open the installer, and
            // WaitAndQuit then quits the app after a two-second delay.
            Application.OpenURL(_path);
            WaitAndQuit();
        }

        async void WaitAndQuit()
        {
            await System.Threading.Tasks.Task.Delay(2000);
            App.Instance.OnApplicationQuit();
        }

        /// <summary>
        /// Stops a download that is still running when this component is disabled, for example
        /// during a scene unload or when the app quits.
        /// </summary>
        private void OnDisable()
        {
            if (_isProcessed)
            {
                _downloader.CancelDownloadingFile();
            }
        }
    }
}
