using MetaPiping.Log;
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace Obdanix.Communication
{
    /// <summary>
    /// Receives messages from other processes of this machine on a named pipe: each connection
    /// sends one text (UTF-8) and closes. Every message is handed to the callback on the thread
    /// that created the server.
    /// </summary>
    public class CommunicationServer : IDisposable
    {
        private readonly SendOrPostCallback callback;

        private readonly SynchronizationContext context;

        private readonly Thread thread;

        private volatile bool stopped;

        /// <summary>
        /// The pipe's name.
        /// </summary>
        public string PipeName { get; }

        /// <summary>
        /// Starts listening.
        /// </summary>
        /// <param name="aPipeName">The pipe's name, e.g. the program's name with the user's.</param>
        /// <param name="aCallback">Given each message, as a string.</param>
        public CommunicationServer(string aPipeName, SendOrPostCallback aCallback)
        {
            PipeName = aPipeName;
            callback = aCallback;
            context = SynchronizationContext.Current;
            thread = new Thread(Listen) { IsBackground = true, Name = "CommunicationServer" };
            thread.Start();
        }

        private void Listen()
        {
            while (!stopped)
            {
                NamedPipeServerStream pipe;
                try
                {
                    pipe = new NamedPipeServerStream(PipeName, PipeDirection.In, 1);
                }
                catch (Exception e)
                {
                    // Another process listens on this name already.
                    DebugViewLog.LogMessage("Communication server: " + e.Message);
                    return;
                }
                try
                {
                    pipe.WaitForConnection();
                    if (stopped)
                        return;
                    string message;
                    using (StreamReader reader = new StreamReader(pipe, Encoding.UTF8))
                        message = reader.ReadToEnd();
                    if (context != null)
                        context.Post(callback, message);
                    else
                        callback(message);
                }
                catch (Exception e)
                {
                    DebugViewLog.LogMessage("Communication server: " + e.Message);
                }
                finally
                {
                    pipe.Dispose();
                }
            }
        }

        /// <summary>
        /// Sends a message to the server of that pipe name.
        /// </summary>
        public static void Send(string aPipeName, string aMessage, int aTimeout = 1000)
        {
            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", aPipeName, PipeDirection.Out))
            {
                pipe.Connect(aTimeout);
                byte[] bytes = Encoding.UTF8.GetBytes(aMessage);
                pipe.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void Dispose()
        {
            if (stopped)
                return;
            stopped = true;
            try
            {
                // Wakes the waiting listener so that its thread ends.
                Send(PipeName, "", 100);
            }
            catch (Exception)
            {
            }
        }
    }
}
