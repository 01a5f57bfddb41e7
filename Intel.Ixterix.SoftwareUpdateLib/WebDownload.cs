/*
 * Downloads one address into a caller's stream on a background thread. AsyncBeginDownload starts
 * the thread, and JoinDownload waits for it and returns the final status. CancelDownload sets a
 * volatile flag that the copy loop checks before each read. Progress events are raised on the
 * download thread after every chunk is written.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace Intel.Ixterix.SoftwareUpdateLib
{
    /// <summary>
    /// Copies what an address serves into a stream on its own thread, reporting progress.
    /// </summary>
    public class WebDownload : IDisposable
    {
        private readonly string url;
        private readonly Stream destination;
        private Thread thread;
        /// <summary>
        /// Starts as Error and changes only when the copy ends without an exception, so a failed
        /// download reports Error.
        /// </summary>
        private AcquireStatus status = AcquireStatus.Error;
        private volatile bool cancelled;

        public event EventHandler<AcquireStatusUpdateEventArgs> AcquireStatusUpdate;

        public WebDownload(string url, Stream destination)
        {
            this.url = url;
            this.destination = destination;
        }

        public bool DownloadCancelled
        {
            get { return cancelled; }
        }

        public void AsyncBeginDownload()
        {
            thread = new Thread(Download) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Waits for the download to end; a cancelled download ends as Error.
        /// </summary>
        public AcquireStatus JoinDownload()
        {
            // AsyncBeginDownload must have run first, or thread is null.
            thread.Join();
            return status;
        }

        public void CancelDownload()
        {
            cancelled = true;
        }

        public void Dispose()
        {
            // Blocks until the thread ends, which can mean waiting for a read already under way.
            CancelDownload();
            if (thread != null)
            {
                thread.Join();
            }
        }

        private void Download()
        {
            try
            {
                using (var response = WebRequest.Create(url).GetResponse())
                using (var source = response.GetResponseStream())
                {
                    var watch = Stopwatch.StartNew();
                    var buffer = new byte[81920];
                    long total = 0;
                    int read;
                    // A cancel takes effect only between reads; a read of 0 means the response is
                    // complete.
                    while (!cancelled && (read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        destination.Write(buffer, 0, read);
                        total += read;
                        // Indeterminate when the server gives no length (ContentLength is -1 when
                        // unknown). The rate is bytes times 1000 over elapsed milliseconds, with
                        // at least 1 ms so an early chunk can't divide by zero: 163840 bytes after
                        // 2000 ms gives 81920 bytes per second.
                        OnAcquireStatusUpdate(new AcquireStatusUpdateEventArgs
                        {
                            Status = AcquireStatus.Downloading,
                            Indeterminate = response.ContentLength <= 0,
                            PercentageComplete = response.ContentLength > 0 ? total * 100M / response.ContentLength : 0M,
                            DownloadRate = (uint)(total * 1000 / Math.Max(1, watch.ElapsedMilliseconds))
                        });
                    }
                }

                // A cancelled copy leaves the partial data in the stream but reports Error; no
                // Error event is raised on this path.
                status = cancelled ? AcquireStatus.Error : AcquireStatus.Completed;
            }
            catch (Exception e)
            {
                Trace.TraceError("Download of {0} failed - {1}", url, e);
                OnAcquireStatusUpdate(new AcquireStatusUpdateEventArgs { Status = AcquireStatus.Error });
            }
        }

        private void OnAcquireStatusUpdate(AcquireStatusUpdateEventArgs args)
        {
            EventHandler<AcquireStatusUpdateEventArgs> handler = AcquireStatusUpdate;
            if (handler != null)
                handler(this, args);
        }
    }
}
