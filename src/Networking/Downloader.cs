/*
 * Downloads a file to disk with WebClient and lets callers await it. DownloadFileAsync starts the
 * transfer, then yields each frame until the completion handler marks it finished or the token
 * asks to cancel. Progress and completion are forwarded to the public callbacks, and a failed
 * download also shows a localized error dialog. _webClient and _path identify the current
 * download, so a late event from an earlier client cannot end the current wait.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Localization;
using UnityEngine;


namespace Networking
{
    public class Downloader
    {
        private WebClient _webClient;

        /// <summary>
        /// Callers subscribe to follow progress and to learn each outcome, including cancellation
        /// and errors.
        /// </summary>
        public Action<object, DownloadProgressChangedEventArgs> ProgressChanged;
        public Action<AsyncCompletedEventArgs> DownloadCompleted;

        /// <summary>
        /// True while idle; cleared when a download starts and set only by the handler for the
        /// current client.
        /// </summary>
        private bool _finished = true;

        private string _path;
        

        public async Task DownloadFileAsync(string url, string path, CancellationToken ct)
        {
            _finished = false;
            _path = path;
            
            _webClient = new WebClient();
           
            _webClient.DownloadProgressChanged += DownloadProgressChanged;
            _webClient.DownloadFileCompleted += (sender, e) => DownloadFileCompleted(sender, e, path);
            
            // The returned task is not awaited; completion is observed through the event and the
            // _finished loop below.
            _webClient.DownloadFileTaskAsync(new Uri(url), path);

            while (!_finished)
            {
                // On cancellation the client is cancelled and OperationCanceledException is thrown
                // at once, without waiting for the completion event, which runs later and deletes
                // the partial file.
                if (ct.IsCancellationRequested)
                {
                    CancelDownloadingFile();
                    ct.ThrowIfCancellationRequested();
                }

                await Task.Yield();
            }
            
        }
        
        /// <summary>
        /// Every outcome invokes DownloadCompleted, and the outcome of the current client sets
        /// _finished, so the waiting loop always ends; a cancelled client that ends after the next
        /// download has started deletes only its own file and leaves the new wait alone. The client
        /// is disposed here because DownloadFileAsync never keeps it past one download.
        /// </summary>
        private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e, string path)
        {
            WebClient webClient = (WebClient) sender;
            if (e.Cancelled)
            {
                if(File.Exists(path) && (webClient == _webClient || path != _path))
                    File.Delete(path);
                
                Debug.Log("Canceled");

                DownloadCompleted?.Invoke(e);
                if (webClient == _webClient)
                    _finished = true;
            }
            else if (e.Error == null)
            {
                Debug.Log("Completed");

                DownloadCompleted?.Invoke(e);
                if (webClient == _webClient)
                    _finished = true;
            }
            else
            {
                Debug.Log(e.Error.ToString());
                
                DownloadCompleted?.Invoke(e);
                Singleton<ModalDialogBox>.Instance.Show("", LocalizationSettings.GetLocalizedString(2885),ModalDialogBoxIcon.None, ModalDialogBoxButtons.Close, null, null, true, true);
                if (webClient == _webClient)
                    _finished = true;
            }
            
            webClient.Dispose();
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            ProgressChanged?.Invoke(sender, e);
        }

        public void CancelDownloadingFile()
        {
            // Cancels only the latest client and does nothing before the first download.
            _webClient?.CancelAsync();
        }
    }
}
