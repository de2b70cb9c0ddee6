/*
 * Polls a UnityWebRequest to completion from async code, reporting progress and honouring
 * cancellation, and uses it to download a URL straight into a file. WebRequest waits for Unity's
 * cache to be ready, starts the request, and yields until it is done. DownloadFileAsync builds a
 * file-backed GET, checks the result and disposes the request.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace Networking
{
    public class HttpDownloader
    {
        public static async Task<UnityWebRequest> WebRequest(UnityWebRequest request, Action<float> progress, CancellationToken cancelationToken)
        {
            while (!Caching.ready)
            {
                if (cancelationToken.IsCancellationRequested)
                {
                    cancelationToken.ThrowIfCancellationRequested();
                }

                await Task.Yield();
            }

            // The send is not awaited; completion is detected by polling isDone after each yield.
            request.SendWebRequest();
            
            while (!request.isDone)
            {
                if (cancelationToken.IsCancellationRequested)
                {
                    // On cancellation the request is aborted and disposed before
                    // OperationCanceledException is thrown, so the caller never gets it back.
                    request.Abort();
                    request.Dispose();
                    cancelationToken.ThrowIfCancellationRequested();
                }
                else
                {
                    progress?.Invoke(request.downloadProgress);
                    await Task.Yield();
                }
            }
            
            // Progress ends at 1 even when the request failed. The caller owns and disposes the
            // returned request.
            progress?.Invoke(1f);
            return request;
        }
        public static async Task DownloadFileAsync(string url, string path, Action<float> progress, CancellationToken cancellationToken)
        {
            try
            {
                var request = new UnityWebRequest(url, "GET")
                {
				    downloadHandler = new DownloadHandlerFile(path)
                };
			
                request = await WebRequest(request, progress,cancellationToken);

                // A failed request is logged and disposed, then reported as a plain Exception.
                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.LogError(request.error);
                    request.Dispose();
                    throw new Exception();
                }
                request.Dispose();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                // Rethrows unchanged after logging, including cancellation.
                throw;
            }
        }  
    }
}
