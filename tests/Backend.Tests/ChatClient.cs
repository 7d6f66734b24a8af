/*
 * Acts as a chat client: a net.tcp duplex channel to localhost:8732 whose callbacks land on this
 * object. Each Begin callback turns its arguments into one text line, appends it to a shared list
 * under that list's lock, and pulses waiters. WaitFor, on the test thread, blocks on the same lock
 * until a line with the wanted prefix appears or 15 seconds pass, then removes it. Callbacks
 * complete synchronously with a ready-made result, so the End methods have nothing to do.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using ChatApplication;
using SharedDataContract;

namespace Backend.Tests
{
    /// <summary>
    /// Plays the client app: a duplex channel to OnlineService and a callback object that
    /// records each callback as a line of text.
    /// </summary>
    public class ChatClient : IChatCallback
    {
        /// <summary>
        /// Written by callback threads and read by WaitFor on the test thread; every access locks
        /// this list. A line stays here until a WaitFor claims it.
        /// </summary>
        private readonly List<string> received = new List<string>();

        static ChatClient()
        {
            // Mono's duplex channels each keep a pool thread waiting for callbacks.
            ThreadPool.SetMinThreads(64, 64);
        }

        public ChatClient(string name)
        {
            // This Person is what the tests pass to the service as the caller.
            Me = new Person { Name = name, IsActive = true };
            // InstanceContext(this) makes this object the target of the service's callbacks. The
            // channel opens itself on the first operation call.
            Service = new DuplexChannelFactory<IOnlineService>(new InstanceContext(this), new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://localhost:8732/OnlineService")).CreateChannel();
        }

        public Person Me { get; private set; }

        public IOnlineService Service { get; private set; }

        /// <summary>Waits for a callback line that starts with the text given, and takes it.</summary>
        public string WaitFor(string start)
        {
            // The deadline is fixed once, so repeated wake-ups share one 15-second budget rather
            // than restarting it.
            DateTime end = DateTime.UtcNow.AddSeconds(15);
            lock (received)
            {
                while (true)
                {
                    // This takes the earliest matching line in arrival order, so callbacks may
                    // arrive in any order relative to the WaitFor calls.
                    string line = received.Find(l => l.StartsWith(start, StringComparison.Ordinal));
                    if (line != null)
                    {
                        // Removing the line means waiting twice for the same text needs two
                        // callbacks.
                        received.Remove(line);
                        return line;
                    }

                    // The deadline is checked first because Monitor.Wait throws on a negative
                    // timeout. Wait releases the lock while blocked and returns false on timeout;
                    // after a pulse, the loop searches again.
                    if (DateTime.UtcNow > end || !Monitor.Wait(received, end - DateTime.UtcNow))
                    {
                        // The message lists the lines still unclaimed, to show what did arrive
                        // instead.
                        throw new TimeoutException("No callback " + start + "; received: " + string.Join(", ", received));
                    }
                }
            }
        }

        /// <summary>
        /// PulseAll wakes every thread blocked in WaitFor, and each rechecks the list for its own
        /// prefix.
        /// </summary>
        private IAsyncResult Record(string line, AsyncCallback callback, object state)
        {
            lock (received)
            {
                received.Add(line);
                Monitor.PulseAll(received);
            }

            IAsyncResult result = new Completed(state);
            if (callback != null)
            {
                // The callback runs after the lock is released and before Begin returns, so a
                // blocked WaitFor is not held up while it runs.
                callback(result);
            }

            return result;
        }

        public IAsyncResult BeginUserEnter(Person person, AsyncCallback callback, object state) { return Record("UserEnter " + person.Name, callback, state); }
        public IAsyncResult BeginUserActive(Person person, AsyncCallback callback, object state) { return Record("UserActive " + person.Name, callback, state); }
        public IAsyncResult BeginUserDeActive(Person person, AsyncCallback callback, object state) { return Record("UserDeActive " + person.Name, callback, state); }
        public IAsyncResult BeginWhisperReceive(Person from, string msg, AsyncCallback callback, object state) { return Record("WhisperReceive " + from.Name + ": " + msg, callback, state); }
        /// <summary>
        /// Pixels are written in Base64; for example, a 3x2 frame with bytes 1 to 6 records "3x2
        /// AQIDBAUG".
        /// </summary>
        public IAsyncResult BeginReceiveVideo(Person from, VideoFrame content, AsyncCallback callback, object state) { return Record("ReceiveVideo " + from.Name + " " + content.Width + "x" + content.Height + " " + Convert.ToBase64String(content.Pixels), callback, state); }
        public IAsyncResult BeginAddUserList(Person person, AsyncCallback callback, object state) { return Record("AddUserList " + person.Name, callback, state); }
        public IAsyncResult BeginUserLeave(Person person, AsyncCallback callback, object state) { return Record("UserLeave " + person.Name, callback, state); }
        public void EndUserEnter(IAsyncResult result) { }
        public void EndUserActive(IAsyncResult result) { }
        public void EndUserDeActive(IAsyncResult result) { }
        public void EndWhisperReceive(IAsyncResult result) { }
        public void EndReceiveVideo(IAsyncResult result) { }
        public void EndAddUserList(IAsyncResult result) { }
        public void EndUserLeave(IAsyncResult result) { }

        /// <summary>
        /// The result always reports completion. Each read of AsyncWaitHandle returns a new,
        /// already signalled event.
        /// </summary>
        private class Completed : IAsyncResult
        {
            public Completed(object state) { AsyncState = state; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
