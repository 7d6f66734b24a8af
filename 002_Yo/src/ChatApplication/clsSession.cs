using System;
using System.Collections.Generic;
using System.Web;
using SharedDataContract;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace ChatApplication
{
    /// <summary>
    /// Summary description for clsSession
    /// </summary>
    public class clsSession : IDisposable
    {
        /// <summary>
        /// Current Person object
        /// </summary>
        private Person currentPerson;

        /// <summary>
        /// PersonInfo
        /// </summary>
        private PersonInfo currentpersonInfo;

        /// <summary>
        /// IChatCallback interface
        /// </summary>
        private IChatCallback mcallback;

        /// <summary>
        /// Operation context
        /// </summary>
        private OperationContext mContext;

        /// <summary>
        /// Check Session is disposed
        /// </summary>
        private bool mIsDipsosing = false;

        /// <summary>
        /// Check sesion time out
        /// </summary>
        private bool mSessionTimedOut = false;

        /// <summary>
        /// Check user tabs locked
        /// </summary>
        private bool mTreeLocked;

        /// <summary>
        /// check playboard locked
        /// </summary>
        private bool mBoardLocked;

        /// <summary>
        /// check obj is disposed
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// clsSession constructor
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="person">currentPerson</param>
        public clsSession(OperationContext context, Person person)
        {
            // The context is kept because SessionID reads mContext.SessionId each time it is
            // asked.
            mContext = context;

            currentPerson = person;

            currentpersonInfo = new PersonInfo();
            // The session ID is copied once here. A later change to the context does not update
            // PersonInfo.
            currentpersonInfo.SessionID = context.Channel.SessionId;
            currentpersonInfo.CurrentPerson = person;

            // Must run after mContext is set, since SetCallback reads the callback channel from
            // it.
            SetCallback();
        }

        /// <summary>
        /// Set callback
        /// </summary>
        private void SetCallback()
        {
            // Closing, Closed and Faulted all lead to Dispose. Dispose(bool) returns early after
            // the first call, so Disposed is raised once per session.
            ICommunicationObject obj = (ICommunicationObject)mContext.GetCallbackChannel<IChatCallback>();

            obj.Closing += new EventHandler(obj_Closing);
            obj.Closed += new EventHandler(obj_Closing);
            obj.Faulted += new EventHandler(obj_Closing);

            // Mono hands each call a new callback channel that opens on its first send; open it
            // here, so that the callbacks ThreadedCallBack sends at once do not race to open it.
            if (obj.State == CommunicationState.Created)
            {
                // Open is valid only in the Created state. A channel already opening or open is
                // left as it is.
                obj.Open();
            }

            // Read from OperationContext.Current, which is null outside a service operation. The
            // constructor must therefore run on the thread of the call that created the session.
            mcallback = OperationContext.Current.GetCallbackChannel<IChatCallback>();
        }

        /// <summary>
        /// CurrentPerson
        /// </summary>
        public Person CurrentPerson
        {
            get
            {
                return currentPerson;
            }
            set
            {
                currentPerson = value;
            }
        }

        /// <summary>
        /// CurrentPersonInfo
        /// </summary>
        public PersonInfo CurrentPersonInfo
        {
            get
            {
                return currentpersonInfo;
            }
            set
            {
                currentpersonInfo = value;
            }
        }

        /// <summary>
        /// ChatCallBack
        /// </summary>
        public IChatCallback ChatCallBack
        {
            get
            {
                return mcallback;
            }
            set
            {
                mcallback = value;
            }
        }

        /// <summary>
        /// Session ID
        /// </summary>
        public string SessionID
        {
            get
            {
                // This is the key that Disposed hands to its handlers.
                return mContext.SessionId;
            }
        }

        /// <summary>
        /// UserEnter
        /// </summary>
        /// <param name="personadd">personadd</param>
        /// <param name="callback">AsyncCallback</param>
        /// <param name="state">object</param>
        public void UserEnter(Person personadd, AsyncCallback callback, object state)
        {
            // Each send gets a new ThreadedCallBack over the same mcallback, which it locks, so
            // sends for this session go out one at a time. Returns before the send is made.
            ThreadedCallBack threadedCallBack = new ThreadedCallBack(mcallback);
            threadedCallBack.UserEnter(personadd, callback, state);
        }

        /// <summary>
        /// UserLeave
        /// </summary>
        /// <param name="personremove">personremove</param>
        /// <param name="callback">AsyncCallback</param>
        /// <param name="state">object</param>
        public void UserLeave(Person personremove, AsyncCallback callback, object state)
        {
            ThreadedCallBack threadedCallBack = new ThreadedCallBack(mcallback);

            threadedCallBack.UserLeave(personremove, callback, state);
        }

        /// <summary>
        /// UserActive
        /// </summary>
        /// <param name="personactive">personactive</param>
        /// <param name="callback">AsyncCallback</param>
        /// <param name="state">object</param>
        public void UserActive(Person personactive, AsyncCallback callback, object state)
        {
            ThreadedCallBack threadedCallBack = new ThreadedCallBack(mcallback);

            threadedCallBack.UserActive(personactive, callback, state);
        }

        /// <summary>
        /// UserDeActive
        /// </summary>
        /// <param name="persodeactive">persodeactive</param>
        /// <param name="callback">AsyncCallback</param>
        /// <param name="state">object</param>
        public void UserDeActive(Person persodeactive, AsyncCallback callback, object state)
        {
            ThreadedCallBack threadedCallBack = new ThreadedCallBack(mcallback);

            threadedCallBack.userDeActive(persodeactive, callback, state);
        }

        /// <summary>
        /// UserTimeOut
        /// </summary>
        /// <param name="person">person</param>
        /// <param name="callback">AsyncCallback</param>
        /// <param name="state">object</param>
        public void UserTimeOut(Person person, AsyncCallback callback, object state)
        {
            ThreadedCallBack threadedCallBack = new ThreadedCallBack(mcallback);

            threadedCallBack.UserTimeOut(person, callback, state);
        }

        /// <summary>
        /// UserAddUserList
        /// </summary>
        /// <param name="person">person</param>
        /// <param name="callback">AsyncCallback</param>
        /// <param name="state">object</param>
        public void UserAddUserList(Person person, AsyncCallback callback, object state)
        {
            ThreadedCallBack threadedCallBack = new ThreadedCallBack(mcallback);

            threadedCallBack.UserAddUserList(person, callback, state);
        }

        /// <summary>
        /// UserWhisper
        /// </summary>
        /// <param name="person">person</param>
        /// <param name="message">string</param>
        /// <param name="callback">AsyncCallback</param>
        /// <param name="state">object</param>
        public void UserWhisper(Person person, string message, AsyncCallback callback, object state)
        {
            ThreadedCallBack threadedCallBack = new ThreadedCallBack(mcallback);

            threadedCallBack.userWhisper(person, message, callback, state);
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
            ThreadedCallBack threadedCallBack = new ThreadedCallBack(mcallback);
            // Frames follow the same path as other sends and queue behind them on this session's
            // callback.
            threadedCallBack.UserVideo(person, video, callback, state);
        }

        /// <summary>
        /// IsDisposing
        /// </summary>
        public bool IsDisposing { get { return mIsDipsosing; } }

        /// <summary>
        /// Timedout
        /// </summary>
        public bool Timedout { get { return mSessionTimedOut; } }

        /// <summary>
        /// TreeLocked
        /// </summary>
        public bool TreeLocked
        {
            get { return mTreeLocked; }
            set { mTreeLocked = value; }
        }

        /// <summary>
        ///  BoardLocked
        /// </summary>
        public bool BoardLocked
        {
            get { return mBoardLocked; }
            set { mBoardLocked = value; }
        }

        /// <summary>
        /// DisposedDelegate
        /// </summary>
        public delegate void DisposedDelegate(string SessionID);

        /// <summary>
        /// when Obj is Disposed
        /// </summary>
        public event DisposedDelegate Disposed;

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">is Sobject disposed</param>
        public void Dispose(bool disposing)
        {
            // Both channel events and explicit calls arrive here. Only the first call raises
            // Disposed.
            if (mIsDipsosing)
                return;

            // Set before Disposed is raised, so a handler that disposes this session again returns
            // at once.
            mIsDipsosing = true;

            if (Disposed != null)
            {
                // SessionID is read from the context at this moment.
                Disposed(this.SessionID);
            }

            this.disposedValue = true;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in the above Dispose(bool disposing) function.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Obj_Closing
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        void obj_Closing(object sender, EventArgs e)
        {
            // A channel that closes or faults disposes the session, which raises Disposed.
            Dispose();
        }
    }
}
