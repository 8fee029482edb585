/*
 * Records analytics events in a persistent queue and sends them one at a time over HTTP from a
 * background thread. It also offers helpers that fetch config, announcements, images and files
 * from the same service. LogEvent escapes and timestamps an event, appends it under a lock,
 * rewrites the JSON cache file and signals the sender thread. The thread sends the head event and
 * removes it only after a successful request, so unsent events survive a restart through
 * LoadEventQueue. All downloads go through Download, which turns the asynchronous web request into
 * a blocking wait with a timeout in seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Threading;
using System.Collections;

    public class FMPClient
    {
        //---------------------------------------------------------------------------------------------------
        public const string StartSessionEventName = "StartSession";
        /// <summary>
        /// Epoch base for clientTime: subtracting it from DateTime.Now gives seconds since 1970 in
        /// local time, e.g. one day after it gives 86400.
        /// </summary>
        static System.DateTime date1970 = new System.DateTime(1970, 1, 1);
        /// <summary>
        /// Cache folder under temporaryCachePath; the queue file inside it is named after
        /// ApplicationId.
        /// </summary>
        string WorkFolder;
        Thread EventThread;
        /// <summary>
        /// Pending events, oldest first, each a map of eventName, clientTime and eventParam already
        /// escaped for the URL; every access takes a lock on this queue.
        /// </summary>
        Queue<Dictionary<string, string>> Events = new Queue<Dictionary<string, string>>();
        /// <summary>
        /// Static and auto-reset, starting signaled, so the sender's first wait returns at once;
        /// each LogEvent sets it to wake the thread once.
        /// </summary>
        static EventWaitHandle EventsWait = new EventWaitHandle(true, EventResetMode.AutoReset);

        //---------------------------------------------------------------------------------------------------
        public static FMPClient Default { get; set; }
        /// <summary>
        /// Saved events are loaded before the thread starts, so they are sent ahead of the
        /// StartSession event logged here; only the first instance becomes Default.
        /// </summary>
        public FMPClient(string applicationId, string clientId)
        {
            UnityEngine.Debug.Log("FMPClient initilization started... " + applicationId + ", " + clientId);
            ApplicationId = applicationId;
            ClientId = clientId;
            
            WorkFolder = Path.Combine(UnityEngine.Application.temporaryCachePath, "FMPClient");
            LoadEventQueue();

            EventThread = new Thread(SendEventsThread);
            // A background thread does not keep the process alive on exit.
            EventThread.IsBackground = true;
            EventThread.Start();

            // string.Empty becomes a one-element params array, so the joined eventParam is an
            // empty string.
            LogEvent(StartSessionEventName, string.Empty);

            if (Default == null)
                Default = this;
            UnityEngine.Debug.Log("FMPClient initialization finished...");
        }
        public string ApplicationId { get; private set; }
        public string ClientId { get; private set; }
        void SendEventsThread()
        {
            UnityEngine.Debug.Log("FMPClient.SendEventsThread() Started...");
            try
            {
                bool sentsOnError = false;
                while (true)
                {
                    Dictionary<string, string> evnt = null;
                    // The event is only peeked and stays queued until its request succeeds, so a
                    // failed send is retried.
                    lock (Events)
                    {
                        if (Events.Count > 0)
                            evnt = Events.Peek();
                    }

                    if (evnt == null)
                    {
                        // Sleeps until LogEvent signals a new event.
                        EventsWait.WaitOne();
                    }
                    else
                    {
                        string url = null;
                        try
                        {
                            var eventParam = evnt["eventParam"];
                            // This cap applies to the escaped parameter, which can outgrow the
                            // 200-character cap set in LogEvent because escaping turns one space
                            // into %20.
                            if (eventParam.Length > 1500)
                                eventParam = eventParam.Remove(1500);
                            url = string.Format("http://analytics.example/FMP/EventLog?applicationId={0}&clientId={1}&eventName={2}&clientTime={3}&eventParam={4}", ApplicationId, ClientId, evnt["eventName"], evnt["clientTime"], eventParam); 
                            // Blocks up to 99999 seconds with an empty completion action; a false
                            // return (timeout) leaves the event at the head for the next pass.
                            if (Download(url, new MemoryStream(), 99999, () => { }, null))
                            {
                                lock (Events)
                                {
                                    Events.Dequeue();
                                }
                                // Rewrites the cache file so the sent event is not resent after a
                                // restart.
                                SaveEventQueue();

                                if (Events.Count == 0 && sentsOnError)
                                {
                                    sentsOnError = false;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure, including one rethrown by Download or SaveEventQueue,
                            // pauses the loop 15 seconds before it retries the same event.
                            sentsOnError = true;
                            Thread.Sleep((int)new TimeSpan(0, 0, 0, 15).TotalMilliseconds);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("FMPClient.SendEventsThread() Finished...:" + ex);
            }
        }

        

        /// <summary>
        /// Replaces the queue with the cache file's contents when the file exists. A missing folder
        /// is logged and leaves an empty queue. A parse failure is logged as a warning, and the
        /// events read before it stay queued.
        /// </summary>
        void LoadEventQueue()
        {
            lock (Events)
            {
                try
                {
                    Events.Clear();
                    
                    var path = Path.Combine(WorkFolder, ApplicationId);
                    if (File.Exists(path))
                    {
                        var data = File.ReadAllText(path);
                        var jsonEvents = AKJson.Decode(data) as IEnumerable;
                        foreach (IDictionary evnt in jsonEvents)
                        {
                            var parsedEvnt = new Dictionary<string, string>();
                            foreach (var key in evnt.Keys)
                                parsedEvnt[key.ToString()] = evnt[key].ToString();
                            Events.Enqueue(parsedEvnt);
                        }
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    UnityEngine.Debug.Log("FMPClient.LoadEventQueue(): DirectoryNotFoundException");
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogWarning("FMPClient.LoadEventQueue():" + ex);
                }
            }
        }
        void SaveEventQueue()
        {
            // The folder is created before writing because it may not exist yet; a failure here is
            // not caught in this method and reaches the caller.
            Directory.CreateDirectory(WorkFolder);
            var path = Path.Combine(WorkFolder, ApplicationId);
            var json = "[]";
            // Encoding under the lock gives a consistent snapshot; the whole queue is rewritten on
            // every call.
            lock (Events)
            {
                json = AKJson.Encode(Events);
                try
                {
                    File.WriteAllText(path, json);
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogWarning("FMPClient.SaveEventQueue():" + ex);
                }
            }
        }
        public void LogEvent(string eventName, params string[] eventParams)
        {
            // The timestamp is taken before any other work, as the call starts.
            var now = DateTime.Now - date1970;
            try
            {
                long clientTime = (long)now.TotalSeconds;
                // Parameters are joined with ##, e.g. ("a", "b") gives a##b, then cut to 200
                // characters before escaping.
                var eventParam = string.Join("##", eventParams);
                if (eventParam.Length > 200)
                    eventParam = eventParam.Remove(200);

                // Name and parameter are escaped once here and sent exactly as stored.
                var evnt = new Dictionary<string, string>() {
                    { "eventName", Uri.EscapeDataString(eventName) }, 
                    { "clientTime", clientTime.ToString() },
                    { "eventParam", Uri.EscapeDataString(eventParam) },
                    };

                lock (Events)
                {
                    Events.Enqueue(evnt);
                }
                // The event is already in memory before saving, so if saving or signaling throws
                // it is logged and the event still waits in the queue.
                SaveEventQueue();
                EventsWait.Set();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogWarning("FMPClient.LogEvent():" + ex);
            }
        }
        public void LogEventStart(string eventName, params string[] eventParams) { }
        public void LogEventEnd(string eventName, params string[] eventParams) { }
        /// <summary>
        /// Shorthands that log under the fixed names UserAction and View.
        /// </summary>
        public void LogUserAction(params string[] eventParams) { LogEvent("UserAction", eventParams); }
        public void LogView(params string[] eventParams) { LogEvent("View", eventParams); }
        /// <summary>
        /// Returns false if the config did not arrive within timeout seconds; onComplete gets the
        /// body decoded as UTF-8 and runs on the request's callback thread.
        /// </summary>
        public bool DownloadConfig(double timeout, Action<string> onComplete)
        {
            var url = string.Format("http://analytics.example/FMP/ApplicationSettingsJson?ApplicationId={0}&ClientId={1}", ApplicationId, ClientId);
            return DownloadBytes(url, timeout, (bytes) =>
                {
                    onComplete(System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length));
                });
        }

        public bool DownloadAnnouncements(string lang, string location, double timeout, Action<byte[]> onComplete)
        {
            var url = string.Format("http://analytics.example/FMP/ApplicationAnnouncementsJson?ApplicationId={0}&Language={1}&Location={2}", ApplicationId, lang, location);
            // onComplete gets the raw bytes; the return value is false on timeout.
            return DownloadBytes(url, timeout, bytes =>
                {
                    onComplete(bytes);
                });
        }
        /// <summary>
        /// Waits up to 99999 seconds; returns null if the wait ends before the callback stores the
        /// bytes, and a failed request is rethrown.
        /// </summary>
        public byte[] DownloadImage(string uri)
        {
            byte[] ret = null;
            DownloadBytes(uri, 99999, (bytes) =>
            {
                ret = bytes;
            });
            return ret;
        }
        /// <summary>
        /// Opens the file in append mode so bytes already on disk count as downloaded and the
        /// Stream overload resumes after them; the file is flushed and closed even if the download
        /// throws.
        /// </summary>
        public void DownloadFile(string sourceName, string destinationPath, Action<int> onComplete, Func<int, int, bool> onProgress)
        {
            using (Stream destination = new FileStream(destinationPath, FileMode.Append, FileAccess.Write))
            {
                try
                {
                    DownloadFile(sourceName, destination, onComplete, onProgress);
                }
                finally
                {
                    destination.Flush();
                    destination.Close();
                }
            }
        }

        public void DownloadFile(string sourceName, Stream destination, Action<int> onComplete, Func<int, int, bool> onProgress)
        {
            try
            {
                var urlFormat = "http://analytics.example/FMP/ApplicationFile?applicationId={0}&fileName={1}";
                     var url = string.Format(urlFormat, ApplicationId, Uri.EscapeDataString(sourceName));
                // The existing length is the resume point, e.g. a 4000-byte partial file resumes
                // at offset 4000.
                long startOffset = destination.Length;
                long length = 0;

                var request = WebRequest.Create(url) as HttpWebRequest;
                // A HEAD request reads Content-Length; if the header is absent or unparsable,
                // length stays 0 and the check below treats the file as finished.
                request.Method = "HEAD";
                using (var response = request.GetResponse())
                {
                    if (!long.TryParse(response.Headers.Get("Content-Length"), out length))
                    {
                        UnityEngine.Debug.LogWarning("FmpClient.DownloadFile() Size of content retrieving failed");
                    }
                }
                UnityEngine.Debug.Log("FmpClient.DownloadFile() " + startOffset + " / " + length);

                if (startOffset > length)
                    UnityEngine.Debug.LogWarning("FmpClient.DownloadFile(): start > length");
                // With nothing left to fetch, progress and completion are reported with the
                // current size and no body is requested.
                if (startOffset >= length)
                {
                    onProgress((int)startOffset, (int)length);
                    onComplete((int)startOffset);
                    return;
                }
                else
                {
                    request = WebRequest.Create(url) as HttpWebRequest;
                    request.Timeout = 5000;
              
                    // A Range header asks only for bytes from startOffset on; at offset 0 the
                    // whole file is requested.
                    if (0 < startOffset && startOffset < length)
                        request.AddRange((int)startOffset);
                    using (var response = request.GetResponse() as HttpWebResponse)
                    {
                        Stream sourceStream = response.GetResponseStream();
                        var buffer = new byte[10240]; //10 Kb
                        int bytesCopied = sourceStream.Read(buffer, 0, buffer.Length);
                        while (bytesCopied > 0)
                        {
                            destination.Write(buffer, 0, bytesCopied);
                            destination.Flush();
                            bytesCopied = sourceStream.Read(buffer, 0, buffer.Length);
                            // onProgress gets the destination length and the total length;
                            // returning true stops the loop, and onComplete then reports the
                            // destination length.
                            if (onProgress((int)destination.Length, (int)length))
                                break;
                        }
                        onComplete((int)destination.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogWarning("FMPClient.DownloadFile():" + sourceName + " -> " + ex);
                // Logged and rethrown so the caller still sees the failure.
                throw;
            }
        }
        /// <summary>
        /// Overwrites rather than resumes, since FileMode.Create truncates any existing file; the
        /// download is waited on for up to 5 seconds.
        /// </summary>
        public void DownloadFile(string sourceName, string destinationPath, Action onComplete, Func<int, bool> onProgress)
        {
            using (Stream destination = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                try
                {
                    var urlFormat = "http://analytics.example/FMP/ApplicationFile?applicationId={0}&fileName={1}";
                     var url = string.Format(urlFormat, ApplicationId, Uri.EscapeDataString(sourceName));
                    Download(url, destination, 5000, onComplete, onProgress);
                }
                finally
                {
                    destination.Flush();
                    destination.Close();
                }
            }
        }
        /// <summary>
        /// Collects the response in memory and hands the whole array to onComplete only after the
        /// copy finishes; returns Download's timeout result.
        /// </summary>
        public static bool DownloadBytes(string uriStr, double timeout, Action<byte[]> onComplete)
        {
            MemoryStream destination = new MemoryStream();
            var result = Download(uriStr, destination, timeout,
                () =>
                {
                    onComplete(destination.ToArray());
                },
                    null
                );
            return result;

        }
        /// <summary>
        /// Turns the asynchronous request into a blocking call: the callback copies the body, runs
        /// onComplete and sets the event in all cases, while the caller waits up to timeout
        /// seconds. Returns false if the wait timed out, and the callback may still run after that.
        /// </summary>
        public static bool Download(string sourceUrl, Stream destination, double timeout, Action onComplete, Func<int, bool> onProgress)
        {
            try
            {
                var request = WebRequest.Create(sourceUrl) as HttpWebRequest;
                AutoResetEvent fire = new AutoResetEvent(false);
                Exception exception = null;

                request.BeginGetResponse((asyncResult) =>
                {
                    try
                    {
                        using (var response = request.EndGetResponse(asyncResult))
                        {
                            using (Stream sourceStream = response.GetResponseStream())
                            {
                                CopyStream(sourceStream, destination, onProgress);
                            }
                        }
                        onComplete();
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        UnityEngine.Debug.LogWarning("Download, " + ex);
                    }
                    finally
                    {
                        fire.Set();
                    }
                }, null);

                var result = fire.WaitOne(TimeSpan.FromSeconds(timeout));
                if (exception != null)
                    throw new System.Exception("", exception);
                return result;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogWarning("FMPClient.Download(): " + sourceUrl + "\n -> " + ex);
                throw;
            }
        }

        /// <summary>
        /// Copies in 10 KB chunks until Read returns 0; onProgress, when given, gets the running
        /// total, e.g. 10240 then 20480, and returning true stops early.
        /// </summary>
        static void CopyStream(Stream source, Stream destination, Func<int, bool> onProgress)
        {
            var buffer = new byte[10240]; //10 Kb
            int bytesCopied = source.Read(buffer, 0, buffer.Length);
            int totalLength = 0;
            while (bytesCopied > 0)
            {
                totalLength += bytesCopied;
                destination.Write(buffer, 0, bytesCopied);
                destination.Flush();
                if (onProgress != null && onProgress(totalLength))
                    break;
                bytesCopied = source.Read(buffer, 0, buffer.Length);
            }
        }
    }


    namespace System
    {
        public static class LogExtensions
        {
            /// <summary>
            /// An extension on any object, so code can log without holding the client; does nothing
            /// until FMPClient.Default is set.
            /// </summary>
            public static void LogEvent(this object self, string eventName, params string[] eventParams)
            {
                if (FMPClient.Default != null)
                    FMPClient.Default.LogEvent(eventName, eventParams);
            }
            public static void LogView(this object self, params string[] eventParams)
            {
                if (FMPClient.Default != null)
                    FMPClient.Default.LogView(eventParams);
            }
            public static void LogUserAction(this object self, params string[] eventParams)
            {
                if (FMPClient.Default != null)
                    FMPClient.Default.LogUserAction(eventParams);
            }
        }
    }
	
public class FMPClientIsActive : UnityEngine.MonoBehaviour {

    void Start()
    {
          // Persists across scene loads so focus changes keep being logged.
          DontDestroyOnLoad(gameObject);
    }
    
    /// <summary>
    /// Gaining focus logs SessionResume and losing it logs SessionPaused, each with an empty
    /// parameter.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if(focusStatus)
        {
            UnityEngine.LogExtensions.LogEvent(this, "SessionResume", string.Empty);
        }
        else
        {
            UnityEngine.LogExtensions.LogEvent(this, "SessionPaused", string.Empty);
        }
    }
}
