/*
 * Sends chat notifications to one client's callback channel without blocking the caller. Each
 * public method copies its arguments into fields kept for that kind of notification, then starts a
 * background thread that runs the matching Do method. That method locks the callback object,
 * starts the matching Begin call on it, and waits until the send completes or SendTimeout passes.
 * The lock is on the callback object itself, and the session class wraps the same callback in a
 * new instance for every send, so sends to one client go out one at a time. Exceptions during a
 * send are swallowed, so callers get no failure signal.
 */
using System;
using System.ServiceModel;
using SharedDataContract;
using System.Threading;

namespace ChatApplication
{
    /// <summary>
    /// Summary description for ThreadedCallBack
    /// </summary>
    public class ThreadedCallBack : IDisposable
    {
        /// <summary>
        /// IChatCallback interface
        /// </summary>
        private IChatCallback mCallback;

        /// <summary>
        /// Mono's WCF loses one of two sends that overlap on a callback channel, so each send holds
        /// the channel until it has gone out, or until this time has passed.
        /// </summary>
        private static readonly TimeSpan SendTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// userEnterperson
        /// </summary>
        private Person userEnterperson;

        /// <summary>
        /// userEntercallback
        /// </summary>
        private AsyncCallback userEntercallback;

        /// <summary>
        /// userEnterstate
        /// </summary>
        private object userEnterstate;

        /// <summary>
        /// userActiveperson
        /// </summary>
        private Person userActiveperson;

        /// <summary>
        /// userActivecallback
        /// </summary>
        private AsyncCallback userActivecallback;

        /// <summary>
        /// userActivestate
        /// </summary>
        private object userActivestate;

        /// <summary>
        /// userDeActiveperson
        /// </summary>
        private Person userDeActiveperson;

        /// <summary>
        /// userDeActivecallback
        /// </summary>
        private AsyncCallback userDeActivecallback;

        /// <summary>
        /// userDeActivestate
        /// </summary>
        private object userDeActivestate;

        /// <summary>
        /// userWhisperperson
        /// </summary>
        private Person userWhisperperson;

        /// <summary>
        /// userWhispermessage
        /// </summary>
        private string userWhispermessage;

        /// <summary>
        /// userWhispercallback
        /// </summary>
        private AsyncCallback userWhispercallback;

        /// <summary>
        /// userWhisperstate
        /// </summary>
        private object userWhisperstate;

        /// <summary>
        /// userLeaveperson
        /// </summary>
        private Person userLeaveperson;

        /// <summary>
        /// userLeavecallback
        /// </summary>
        private AsyncCallback userLeavecallback;

        /// <summary>
        /// userLeavestate
        /// </summary>
        private object userLeavestate;

        /// <summary>
        /// userAddUserListperson
        /// </summary>
        private Person userAddUserListperson;

        /// <summary>
        /// userAddUserListcallback
        /// </summary>
        private AsyncCallback userAddUserListcallback;

        /// <summary>
        /// userAddUserListstate
        /// </summary>
        private object userAddUserListstate;

        /// <summary>
        /// userVideoperson
        /// </summary>
        private Person userVideoperson;

        /// <summary>
        /// userVideo callback
        /// </summary>
        private AsyncCallback userVideocallback;

        /// <summary>
        /// userVideostate
        /// </summary>
        private object userVideostate;

        /// <summary>
        /// VideoFrame
        /// </summary>
        private VideoFrame frame;

        /// <summary>
        /// UserTimeOut
        /// </summary>
        private Person userTimeout;

        /// <summary>
        /// userTimeoutcallback
        /// </summary>
        private AsyncCallback userTimeoutcallback;

        /// <summary>
        /// userTimeoutstate
        /// </summary>
        private object userTimeoutstate;

        /// <summary>
        /// ThreadedCallback constructor
        /// </summary>
        /// <param name="newcallback">interface</param>
        public ThreadedCallBack(IChatCallback newcallback)
        {
            // The callback is both the target of every send and the object the sends lock on. If
            // it is null, each later send fails at the lock statement and the exception is
            // swallowed.
            mCallback = newcallback;
        }

        /// <summary>
        /// UserEnter
        /// </summary>
        /// <param name="person">person</param>
        /// <param name="callback">AsyncCallback</param>
        /// <param name="state">object</param>
        public void UserEnter(Person person, AsyncCallback callback, object state)
        {
            // The arguments go into fields because ThreadStart takes no parameters; the thread
            // reads them when it runs.
            this.userEnterperson = person;
            this.userEntercallback = callback;
            this.userEnterstate = state;

            ThreadStart ThreadStart = new ThreadStart(DoUserEnter);
            Thread t = new Thread(ThreadStart);
            // A background thread does not keep the process alive, so a pending send is dropped if
            // the host shuts down.
            t.IsBackground = true;
            // The method returns at once, and the send happens on the new thread.
            t.Start();
        }

        /// <summary>
        /// DoUserEnter
        /// </summary>
        private void DoUserEnter()
        {
            // Exceptions from the lock or the send, such as those from a closed or faulted
            // channel, are caught and dropped.
            try
            {
                // Locking the shared callback object holds back other sends to the same client
                // until this one finishes or times out.
                lock (mCallback)
                {
                    // WaitOne returns false once SendTimeout passes, and the lock is released
                    // either way. The caller's AsyncCallback and state are handed to the Begin
                    // call, which runs the callback when the send completes.
                    mCallback.BeginUserEnter(this.userEnterperson, this.userEntercallback, this.userEnterstate).AsyncWaitHandle.WaitOne(SendTimeout);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// UserActive
        /// </summary>
        /// <param name="person">person</param>
        /// <param name="callback">AsyncCallback</param>
        /// <param name="state">object</param>
        public void UserActive(Person person, AsyncCallback callback, object state)
        {
            // Uses the same store-then-thread pattern as UserEnter but with its own fields, so an
            // active notice does not overwrite stored enter arguments.
            this.userActiveperson = person;
            this.userActivecallback = callback;
            this.userActivestate = state;

            ThreadStart ThreadStart = new ThreadStart(DoUserActive);
            Thread t = new Thread(ThreadStart);
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// DoUserActive
        /// </summary>
        private void DoUserActive()
        {
            try
            {
                lock (mCallback)
                {
                    // Sends BeginUserActive under the same lock and timeout as DoUserEnter.
                    mCallback.BeginUserActive(this.userActiveperson, this.userActivecallback, this.userActivestate).AsyncWaitHandle.WaitOne(SendTimeout);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// userDeActive
        /// </summary>
        /// <param name="person">person</param>
        /// <param name="callback">AsyncCallback</param>
        /// <param name="state">object</param>
        public void userDeActive(Person person, AsyncCallback callback, object state)
        {
            // Stores the deactivation notice in its own three fields before starting the thread.
            this.userDeActiveperson = person;
            this.userDeActivecallback = callback;
            this.userDeActivestate = state;

            ThreadStart ThreadStart = new ThreadStart(DoUserDeActive);
            Thread t = new Thread(ThreadStart);
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// DoUserDeActive
        /// </summary>
        private void DoUserDeActive()
        {
            try
            {
                lock (mCallback)
                {
                    // The BeginUserDeActive call is the only step that differs from the other Do
                    // methods.
                    mCallback.BeginUserDeActive(this.userDeActiveperson, this.userDeActivecallback, this.userDeActivestate).AsyncWaitHandle.WaitOne(SendTimeout);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// userWhisper
        /// </summary>
        /// <param name="person">person</param>
        /// <param name="message">string</param>
        /// <param name="callback">AsyncCallback</param>
        /// <param name="state">object</param>
        public void userWhisper(Person person, string message, AsyncCallback callback, object state)
        {
            // The message text is stored next to the person, so both reach the client in one
            // BeginWhisperReceive call.
            this.userWhisperperson = person;
            this.userWhispercallback = callback;
            this.userWhisperstate = state;
            this.userWhispermessage = message;

            ThreadStart ThreadStart = new ThreadStart(DoUserWhisper);
            Thread t = new Thread(ThreadStart);
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// DoUserWhisper
        /// </summary>
        private void DoUserWhisper()
        {
            try
            {
                lock (mCallback)
                {
                    // Sends the stored person and message together as one whisper, under the
                    // shared lock.
                    mCallback.BeginWhisperReceive(this.userWhisperperson, this.userWhispermessage, this.userWhispercallback, this.userWhisperstate).AsyncWaitHandle.WaitOne(SendTimeout);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// UserLeave
        /// </summary>
        /// <param name="person">person</param>
        /// <param name="callback">AsyncCallback</param>
        /// <param name="state">object</param>
        public void UserLeave(Person person, AsyncCallback callback, object state)
        {
            // Leave notices follow the same store-then-thread pattern, with fields of their own.
            this.userLeaveperson = person;
            this.userLeavecallback = callback;
            this.userLeavestate = state;

            ThreadStart ThreadStart = new ThreadStart(DoUserLeave);
            Thread t = new Thread(ThreadStart);
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// DoUserLeave
        /// </summary>
        private void DoUserLeave()
        {
            try
            {
                lock (mCallback)
                {
                    // A leave notice waits behind any send already holding the lock for this
                    // client, for up to SendTimeout.
                    mCallback.BeginUserLeave(this.userLeaveperson, this.userLeavecallback, this.userLeavestate).AsyncWaitHandle.WaitOne(SendTimeout);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// userAddUserList
        /// </summary>
        /// <param name="person">person</param>
        /// <param name="callback">AsyncCallback</param>
        /// <param name="state">object</param>
        public void UserAddUserList(Person person, AsyncCallback callback, object state)
        {
            // Stores the user-list notice in its own fields, so it does not disturb the fields of
            // other kinds of notice.
            this.userAddUserListperson = person;
            this.userAddUserListcallback = callback;
            this.userAddUserListstate = state;

            ThreadStart ThreadStart = new ThreadStart(DoUserAddUserList);
            Thread t = new Thread(ThreadStart);
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// DoUserAddUserList
        /// </summary>
        private void DoUserAddUserList()
        {
            try
            {
                lock (mCallback)
                {
                    // Sends BeginAddUserList with the stored person; the client's handler decides
                    // what changes in its list.
                    mCallback.BeginAddUserList(this.userAddUserListperson, this.userAddUserListcallback, this.userAddUserListstate).AsyncWaitHandle.WaitOne(SendTimeout);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// UserVideo
        /// </summary>
        /// <param name="person">person</param>
        /// <param name="video">VideoFrame</param>
        /// <param name="callback">AsyncCallback</param>
        /// <param name="state">object</param>
        public void UserVideo(Person person, VideoFrame video, AsyncCallback callback, object state)
        {
            // VideoFrame is a class, so the field holds the caller's object, not a copy of its
            // pixels.
            this.userVideoperson = person;
            this.userVideocallback = callback;
            this.userVideostate = state;
            this.frame = video;


            ThreadStart ThreadStart = new ThreadStart(DoUserVideo);
            Thread t = new Thread(ThreadStart);
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// DoUserVideo
        /// </summary>
        private void DoUserVideo()
        {
            try
            {
                lock (mCallback)
                {
                    // Video frames share the lock with every other notification, so a slow frame
                    // send can hold back other notices to this client for up to SendTimeout.
                    mCallback.BeginReceiveVideo(this.userVideoperson, this.frame, this.userVideocallback, this.userVideostate).AsyncWaitHandle.WaitOne(SendTimeout);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// UserTimeOut
        /// </summary>
        /// <param name="person">person</param>
        /// <param name="callback">AsyncCallback</param>
        /// <param name="state">object</param>
        public void UserTimeOut(Person person, AsyncCallback callback, object state)
        {
            this.userTimeout = person;
            this.userTimeoutcallback = callback;
            this.userTimeoutstate = state;

            // Starts a background thread that runs DoUserTimeOut, as the other notices do.
            ThreadStart ThreadStart = new ThreadStart(DoUserTimeOut);
            Thread t = new Thread(ThreadStart);
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// DoUserTimeOut
        /// </summary>
        private void DoUserTimeOut()
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Only suppresses finalization; the callback channel is not closed and stays usable
            // for other sends.
            GC.SuppressFinalize(this);
        }
    }
}
