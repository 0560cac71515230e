/*
 * Sends System.Diagnostics trace output to a file next to the executing assembly, through one
 * static listener that Start creates and registers and Stop removes and disposes. Write and
 * WriteLine calls only put non-empty strings on a locked queue. A background thread takes one
 * entry at a time, appends it to the file and sleeps 10 ms, so callers never wait on disk I/O. The
 * queue and the stop flag are the state shared between callers and that thread. Dispose sets the
 * flag, drops unwritten entries and waits for the thread to end.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Diagnostics;

namespace Bratazo
{
    //****************************************************************************************************
    public class FileTraceListener : TraceListener
    {
        /// <summary>
        /// Resolved once when the type loads; when this folder does not exist, Start does nothing,
        /// so no file is created and no listener is registered.
        /// </summary>
        private static string _directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        private static FileTraceListener _instance;

        public static void Start()
        {
            // A second Start while a listener exists is ignored, so Trace.Listeners never holds
            // two listeners writing the same file.
            if (_instance != null) return;

            if (!Directory.Exists(_directory)) return;
            _instance = new FileTraceListener(Path.Combine(_directory, "Bratazo.Dalie64Plugin.trc"));
            System.Diagnostics.Trace.Listeners.Add(_instance);
        }

        public static void Stop()
        {
            if (_instance != null)
            {
                // Removed from Trace.Listeners before disposing, so no new trace call reaches a
                // listener whose thread is stopping; clearing _instance lets a later Start create
                // a fresh one.
                System.Diagnostics.Trace.Listeners.Remove(_instance);
                _instance.Dispose();
                _instance = null;
            }
        }
        //-----------------------------------------------------------------------------------------------------

        private volatile string _fileName = "";
        /// <summary>
        /// Guards _queue, which any tracing thread writes and the worker thread reads.
        /// </summary>
        private object _lock = new object();
        private Queue<string> _queue;
        private volatile bool _abortThread;
        private System.Threading.Thread _taskThread;

        //-----------------------------------------------------------------------------------------------------
        private FileTraceListener(string fileName)
        {
            _fileName = fileName;
            _queue = new Queue<string>();
            _abortThread = false;
            // A background thread, so a worker that is still running does not keep the process
            // alive when Stop is never called.
            _taskThread = new Thread(ThreadWorker);
            _taskThread.Name = "FileTraceListenerThread";
            _taskThread.IsBackground = true;
            _taskThread.Priority = ThreadPriority.BelowNormal;
            _taskThread.Start();
        }
        //-----------------------------------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // Set before clearing, so the worker's loop ends at its next check; entries still
            // queued are discarded, not written.
            _abortThread = true;
            lock (_lock)
            {
                _queue.Clear();
            }
            if (_taskThread != null)
            {
                // Waits up to 5 seconds for the worker to see the flag; with a 10 ms sleep per
                // pass it normally ends much sooner.
                if (!_taskThread.Join(5000))
                {
                    _taskThread.Abort();
                }
                _taskThread = null;
            }
            base.Dispose(disposing);
        }
        //-----------------------------------------------------------------------------------------------------
        public override void WriteLine(string message, string category)
        {
            // A 24-hour clock, so morning and afternoon entries stay apart.
            StringBuilder builder = new StringBuilder(DateTime.Now.ToString("yyyyMMdd-HH:mm:ss"));
            builder.Append("  [");
            builder.Append(category);
            builder.Append("]  ");
            builder.Append(message);
            // Example: message "started" with category "Init" becomes a line of the form
            // "yyyyMMdd-HH:mm:ss  [Init]  started".
            Enqueue(builder.ToString());
        }

        //-----------------------------------------------------------------------------------------------------
        public override void Write(string message)
        {
            // Write adds no separator of its own, but the worker writes each entry with WriteLine,
            // so every Write call still ends up on its own line.
            Enqueue(message);
        }

        //-----------------------------------------------------------------------------------------------------
        public override void WriteLine(string message)
        {
            Enqueue(message);
        }

        //-----------------------------------------------------------------------------------------------------
        private void Enqueue(string message)
        {
            // Null and empty messages are dropped here, so the worker never handles them.
            if (string.IsNullOrEmpty(message)) return;
            lock (_lock)
            {
                _queue.Enqueue(message);
            }
        }

        //-----------------------------------------------------------------------------------------------------
        private void ThreadWorker()
        {
            try
            {
                // Each pass writes at most one entry and then sleeps 10 ms, so the file gets at
                // most about 100 entries a second and a burst waits in the queue.
                while (!_abortThread)
                {
                    string entry = null;
                    lock (_lock)
                    {
                        if (_queue.Count > 0)
                        {
                            entry = _queue.Dequeue();
                        }
                    }
                    // The lock is already released here, so tracing threads can keep enqueuing
                    // while the file is written.
                    if (!string.IsNullOrEmpty(entry) && !string.IsNullOrEmpty(_fileName))
                    {
                        // An error writing one entry is swallowed and that entry is lost; the loop
                        // goes on with the next one.
                        try
                        {
                            // The file is opened and closed again for every entry.
                            using (TextWriter writer = File.AppendText(_fileName))
                            {
                                writer.WriteLine(entry);
                                writer.Flush();
                                writer.Close();
                            }
                        }
                        catch
                        {
                        }
                    }
                    // The sleep also runs after a write, which paces the writer and keeps an empty
                    // queue from spinning the CPU.
                    Thread.Sleep(10);
                }
            }
            catch
            {
            }
        }
    }
}
