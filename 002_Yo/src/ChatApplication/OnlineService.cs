/*
 * Hosts a duplex WCF chat service in which one service instance serves every client and keeps a
 * clsSession per WCF session in ActiveSessions, stored by session ID and looked up by person name.
 * GetPersonList registers the caller's session and pushes that person's contacts to it. Later
 * calls such as Subscribe, Join, AddUser, Whisper and PublishVideo find the target person's
 * session and start an asynchronous callback on it. Each callback gets a state array holding the
 * client callback and a MessageType, and the shared ReceiveCompleted handler uses that pair to
 * choose the matching End call. AddUser, RemoveUser and UnSubscribe write their change through
 * DataService before sending notifications.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Data.SqlClient;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.IO;
using System.Collections.Generic;
using System.Configuration;
using SharedDataContract;
using System.Timers;

namespace ChatApplication
{
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehaviorAttribute(AutomaticSessionShutdown = true, AddressFilterMode = AddressFilterMode.Any, ConcurrencyMode= ConcurrencyMode.Multiple, InstanceContextMode = InstanceContextMode.Single, MaxItemsInObjectGraph = int.MaxValue)]
    public class OnlineService : IOnlineService
    {
        /// <summary>
        /// Because the instance is single, this count is shared across all clients and sessions.
        /// </summary>
        private int intCounter;

        public int Increment()
        {
            int counter;
            try
            {
                // Interlocked keeps concurrent increments from losing counts; after int.MaxValue
                // the value wraps to int.MinValue rather than throwing.
                counter = System.Threading.Interlocked.Increment(ref this.intCounter);
            }
            catch
            {
                throw new FaultException<string>("faultDetailtest", "Error while getting user list.");
            }

            return counter;
        }
        #region Events

        public class ChatEventArgs : EventArgs
        {
            public MessageType msgType;
            public Person person;
            public string message;
        }

        public delegate void ChatEventHandler(object sender, ChatEventArgs e);

        public event ChatEventHandler ChatEvent;

        #endregion

        #region ASync

        /// <summary>
        /// One static delegate is reused by every Begin call in this class, so no delegate is
        /// created per notification.
        /// </summary>
        private static AsyncCallback onReceiveCompleted = new AsyncCallback(ReceiveCompleted);

        private static void ReceiveCompleted(IAsyncResult result)
        {
            // Every Begin call in this class builds this array as { callback channel, MessageType
            // }, so index 0 is the client and index 1 selects the End method.
            object[] state = (object[])result.AsyncState;

            try
            {
                // The End call completes the asynchronous callback and raises any error from the
                // send, which the catch blocks below absorb.
                switch ((MessageType)state[1])
                {
                    case MessageType.UserEnter:
                        ((IChatCallback)state[0]).EndUserEnter(result);
                        break;

                    case MessageType.UserActive:
                        ((IChatCallback)state[0]).EndUserActive(result);
                        break;

                    case MessageType.ReceiveWhisper:
                        ((IChatCallback)state[0]).EndWhisperReceive(result);
                        break;

                    case MessageType.ReceiveVideo:
                        ((IChatCallback)state[0]).EndReceiveVideo(result);
                        break;

                    case MessageType.UseDeActive:
                        ((IChatCallback)state[0]).EndUserDeActive(result);
                        break;

                    case MessageType.UserAdded:
                        ((IChatCallback)state[0]).EndAddUserList(result);
                        break;

                    case MessageType.UserLeave:
                        ((IChatCallback)state[0]).EndUserLeave(result);
                        break;
                }
            }
            catch (CommunicationException)
            {
                // This runs on a pool thread when the callback completes, with no caller to take a
                // fault: a client that has gone away only misses this callback.
            }
            catch (TimeoutException)
            {
            }
        }
        #endregion

        /// <summary>
        /// These values tag each callback in its async state so ReceiveCompleted knows which End
        /// method to call.
        /// </summary>
        public enum MessageType { Receive, UserEnter, UserLeave, UserActive, ReceiveVideo, UseDeActive, ReceiveWhisper, UserAdded };
        readonly object syncObj = new object();
        Dictionary<Person, IChatCallback> personCallback = new Dictionary<Person, IChatCallback>(Person.GetEqualityComparer());
        /// <summary>
        /// Keyed by WCF SessionId; this dictionary is also the lock object for every change to the
        /// set of sessions.
        /// </summary>
        private Dictionary<string, clsSession> ActiveSessions = new Dictionary<string, clsSession>();
        /// <summary>
        /// Shared by all calls: several methods create it only when null, while GetPersonList and
        /// Whisper always replace it.
        /// </summary>
        private DataService dataservice = null;
        Person person;
        private Timer mSessionTimer;

        public OnlineService()
        {
            // Runs once, since a single instance serves the whole service.
            InitService();
        }

        void InitService()
        {
            // At construction this is the empty dictionary from the field initializer, so the loop
            // has nothing to visit before it is replaced.
            if (ActiveSessions !=null)
            {
                lock (ActiveSessions)
                {
                    foreach (KeyValuePair<string, clsSession> kvp in ActiveSessions)
                    {
                        ActiveSessions.Remove(kvp.Key);
                        kvp.Value.Dispose();
                    }
                }
            }
            ActiveSessions = new Dictionary<string, clsSession>();
            mSessionTimer = new Timer();
            mSessionTimer.Elapsed += mSessionTimer_Elapsed;
            // Raises Elapsed every 5000 ms (5 seconds) while enabled, because AutoReset defaults
            // to true.
            mSessionTimer.Interval = 5000;
            mSessionTimer.Enabled = true;
        }

        private void mSessionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            
        }


        /// <summary>
        /// Finds the caller's own session through the current operation's SessionId, so it only
        /// works inside a service call; it returns null until GetPersonList has registered that
        /// session.
        /// </summary>
        private clsSession CurrentSession()
        {
            clsSession result = null;

            if (ActiveSessions.ContainsKey(OperationContext.Current.SessionId))
            {
                result = ActiveSessions[OperationContext.Current.SessionId];
            }

            return result;
        }
        /// <summary>
        /// Handler for clsSession.Disposed. The leaving session is removed before the loop, so it
        /// is not sent its own UserLeave, and every remaining session is told that person left.
        /// </summary>
        private void SessionDisposed(string SessionId)
        {
            if (ActiveSessions.ContainsKey(SessionId))
            {
                var session = ActiveSessions[SessionId];
                if (session != null)
                {
                    var person = session.CurrentPersonInfo;



                    // Removal and iteration share one lock, so no other call can change the
                    // dictionary while the loop walks it.
                    lock (ActiveSessions)
                    {
                        ActiveSessions.Remove(SessionId);

                        foreach (var kvp in ActiveSessions)
                        {
                            kvp.Value.UserLeave(person.CurrentPerson,
                                onReceiveCompleted,
                            new object[] { kvp.Value.ChatCallBack, MessageType.UserLeave });
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Matches on Name ignoring case through ToUpper, so "Ann" finds a session for "ANN". The
        /// first match in dictionary order wins, and sessions with no CurrentPerson are skipped.
        /// The lock is re-entrant, so callers already holding it can call this.
        /// </summary>
        clsSession getPersonSession(Person person)
        {
            clsSession result = null;

            lock (ActiveSessions)
            {
                foreach(var item in ActiveSessions)
                {
                    if (item.Value.CurrentPerson != null)
                    {
                        if (item.Value.CurrentPerson.Name.ToUpper() == person.Name.ToUpper())
                        {
                            result = item.Value;
                            break;
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Registers the caller and sends it one UserEnter callback per person that DataService
        /// returns for this name.
        /// </summary>
        public void GetPersonList(Person name)
        {
            dataservice = new DataService();

            try
            {
                List<Person> persons = dataservice.GetPersonList(name);
                clsSession session = null;
                // Lookup and insert happen under one lock, so two concurrent calls for the same
                // name cannot both create a session.
                lock (ActiveSessions)
                {
                    // An existing session for this name is reused even if it came from another WCF
                    // session, and the callbacks below then go to that session's channel.
                    session = getPersonSession(name);
                    if (session == null)
                    {
                        session = new clsSession(OperationContext.Current, name);
                        session.Disposed += SessionDisposed;
                        ActiveSessions[OperationContext.Current.SessionId] = session;
                    }
                }

                // Notifications are sent outside the lock, one asynchronous UserEnter per listed
                // person.
                foreach (Person p in persons)
                {
                    session.UserEnter(p, onReceiveCompleted,
                        new object[] { session.ChatCallBack, MessageType.UserEnter });
                }

            }
            catch (Exception ex)
            {
                throw new FaultException<ChatFaultContract>(new ChatFaultContract(ex.Message, ex.Message) { UserMessage = "Error while getting user list user message." }, "Error while getting user list.");
            }
        }


        /// <summary>
        /// Announces activeperson to each related active person who has a session; anyone without a
        /// session is skipped.
        /// </summary>
        public void Subscribe(Person activeperson)
        {
            if (dataservice == null)
            {
                dataservice = new DataService();
            }

            try
            {
                List<Person> personlist = dataservice.GetActivePersonList(activeperson);

                // syncObj only orders Subscribe calls against each other; getPersonSession still
                // takes the ActiveSessions lock itself.
                lock (this.syncObj)
                {
                    foreach (Person p in personlist)
                    {
                        clsSession pp = getPersonSession(p);
                        if (pp != null)
                        {
                            pp.UserActive(activeperson, onReceiveCompleted,
                                new object[] { pp.ChatCallBack, MessageType.UserActive });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ChatFaultContract reason = new ChatFaultContract(ex.Message, ex.ToString());
                throw new FaultException<ChatFaultContract>(reason, ex.StackTrace);
            }
        }

        public void UnSubscribe(Person activeperson)
        {
            if (dataservice == null)
            {
                dataservice = new DataService();
            }

            try
            {
                // The related list is read before the deactivation is written.
                List<Person> personlist = dataservice.GetActivePersonList(activeperson);
                dataservice.SetDeActivePersonList(activeperson);
                // The notifications below pass this same object, now with IsActive false.
                activeperson.IsActive = false;
                foreach (Person p in personlist)
                {
                    clsSession pp = getPersonSession(p);
                    if (pp != null)
                    {
                        pp.UserDeActive(activeperson, onReceiveCompleted,
                                new object[] { pp.ChatCallBack, MessageType.UseDeActive });
                    }
                }

                // The caller's session is removed only after everyone is notified. This removal
                // does not go through SessionDisposed, so no UserLeave broadcast follows.
                RemoveUserFromList(activeperson);
            }
            catch (Exception ex)
            {
                ChatFaultContract reason = new ChatFaultContract(ex.Message, ex.ToString());

                throw new FaultException<ChatFaultContract>(reason, "Error while unscribing user list.");
            }
        }

        /// <summary>
        /// A null argument falls back to the person field.
        /// </summary>
        void RemoveUserFromList(Person activeperson)
        {
            if (activeperson == null)
            {
                activeperson = this.person;
            }

            lock (ActiveSessions)
            {
                clsSession session = getPersonSession(activeperson);
                if (session != null)
                {
                    // ContainsValue scans every entry; the removal uses the session's own
                    // SessionID as the key.
                    if (ActiveSessions.ContainsValue(session))
                    {
                        ActiveSessions.Remove(session.SessionID);
                    }
                }
            }
        }
        /// <summary>
        /// Only actualperson's client is told that addedperson left its list; nothing happens if
        /// actualperson has no session.
        /// </summary>
        public void UnJoin(Person actualperson, Person addedperson)
        {
            try
            {
                clsSession pp = getPersonSession(actualperson);

                if (pp != null)
                {
                    pp.UserLeave(addedperson,
                        onReceiveCompleted,
                        new object[] { pp.ChatCallBack, MessageType.UserLeave });
                }
            }
            catch (Exception ex)
            {
                ChatFaultContract reason = new ChatFaultContract(ex.Message, ex.ToString());

                throw new FaultException<ChatFaultContract>(reason, "Error while unjoin user list.");
            }
        }

        /// <summary>
        /// Like UnJoin but sends UserEnter, again only to actualperson's client.
        /// </summary>
        public void Join(Person actualperson, Person addedperson)
        {
            try
            {
                clsSession pp = getPersonSession(actualperson);

                if (pp != null)
                {
                    pp.UserEnter(addedperson,
                        onReceiveCompleted,
                        new object[] { pp.ChatCallBack, MessageType.UserEnter });
                }
            }
            catch (Exception ex)
            {
                ChatFaultContract reason = new ChatFaultContract(ex.Message, ex.ToString());

                throw new FaultException<ChatFaultContract>(reason, "Error while adding in user list.");
            }
        }

        /// <summary>
        /// Sends two callbacks to actualperson in order: UserEnter, then UserAddUserList.
        /// </summary>
        public void AddUsers(Person actualperson, Person addedperson)
        {
            try
            {
                clsSession pp = getPersonSession(actualperson);

                if (pp != null)
                {
                    pp.UserEnter(addedperson,
                        onReceiveCompleted,
                        new object[] { pp.ChatCallBack, MessageType.UserEnter });

                    pp.UserAddUserList(
                    addedperson,
                    onReceiveCompleted,
                    new object[] { pp.ChatCallBack, MessageType.UserAdded });
                }
            }
            catch (Exception ex)
            {
                ChatFaultContract reason = new ChatFaultContract(ex.Message, ex.ToString());

                throw new FaultException<ChatFaultContract>(reason, "Error while adding user list.");
            }
        }

        /// <summary>
        /// The list change is saved with flag 1 before notifying. FaultException derives from
        /// Exception, so a fault from AddUsers is caught below and wrapped again, and the client
        /// sees this message with the inner fault's message in the detail.
        /// </summary>
        public void AddUser(Person actualperson, Person addedperson)
        {
            try
            {
                if (dataservice == null)
                {
                    dataservice = new DataService();
                }
                dataservice.SetUserToUserList(actualperson, addedperson, 1);
                AddUsers(actualperson, addedperson);
            }
            catch (Exception ex)
            {
                ChatFaultContract reason = new ChatFaultContract(ex.Message, ex.ToString());

                throw new FaultException<ChatFaultContract>(reason, "Error while adding in user list.");
            }
        }

        /// <summary>
        /// Saves the removal with flag 0, then notifies through UnJoin; an inner fault is wrapped
        /// again as in AddUser.
        /// </summary>
        public void RemoveUser(Person actualperson, Person addedperson)
        {

            try
            {
                if (dataservice == null)
                {
                    dataservice = new DataService();
                }

                dataservice.SetUserToUserList(actualperson, addedperson, 0);
                UnJoin(actualperson, addedperson);
            }
            catch (Exception ex)
            {
                ChatFaultContract reason = new ChatFaultContract(ex.Message, ex.ToString());

                throw new FaultException<ChatFaultContract>(reason, "Error while removing from user list.");
            }
        }

        public void PublishVideo(Person personTo, Person personFrom, VideoFrame content)
        {

            // Runs outside the try, so an exception from the lookup reaches the client unwrapped;
            // with no session for personTo, the frame is dropped silently.
            clsSession session = getPersonSession(personTo);

            if (session != null)
            {
                try
                {
                    session.UserVideo(
                        personFrom,
                        content,
                        onReceiveCompleted,
                        new object[] { session.ChatCallBack, MessageType.ReceiveVideo });
                }
                catch (Exception ex)
                {
                    ChatFaultContract reason = new ChatFaultContract(ex.Message,
                        ex.ToString());

                    throw new FaultException<ChatFaultContract>(reason, "Error while publishing video user list.");
                }
            }
        }

        public void Whisper(Person personTo, Person personFrom, string msg)
        {
            clsSession session = getPersonSession(personTo);

            if (session != null)
            {
                try
                {
                    // The message is stored only when the caller marks personTo as inactive, and
                    // delivery is attempted either way.
                    if (!personTo.IsActive)
                    {
                        dataservice = new DataService();
                        dataservice.SetUserMessage(personFrom, personTo, string.Empty, msg);
                    }

                    // The suffix is added after storing, so stored text lacks it; the delivered
                    // text gains " #" plus one entry per address of this host.
                    IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName());

                    foreach (IPAddress ip in ips)
                    {
                        msg += " #" + ip;
                    }

                    session.UserWhisper(personFrom, msg, onReceiveCompleted,
                        new object[] { session.ChatCallBack, MessageType.ReceiveWhisper });
                }

                catch (Exception ex)
                {
                    ChatFaultContract reason = new ChatFaultContract(ex.Message,
                        ex.ToString());

                    throw new FaultException<ChatFaultContract>(reason, "Error while whispering user list.");
                }
            }

        }

        public string SaveImageFile(string fileName, byte[] stream)
        {
            string photoFolder = ConfigurationManager.AppSettings["photoPath"];
            // The path is built by plain concatenation, so the photoPath setting needs a trailing
            // separator to put the file inside the folder: "C:\photos\" with "cat" gives
            // "C:\photos\cat.jpg".
            string photoPath = photoFolder + fileName + ".jpg";

            try
            {
                // The check sits inside the try, so a rejected name also reaches the client as a
                // fault.
                if (!IsInsidePhotoFolder(photoFolder, photoPath))
                {
                    throw new ArgumentException("Invalid file name.", "fileName");
                }

                // FileMode.Create overwrites any existing file of the same name.
                using (FileStream writeStream = new FileStream(photoPath, FileMode.Create, FileAccess.ReadWrite))
                {
                    writeStream.Write(stream, 0, stream.Length);
                }
            }
            catch (Exception ex)
            {
                ChatFaultContract reason = new ChatFaultContract(ex.Message, ex.ToString());

                throw new FaultException<ChatFaultContract>(reason, "file operation failed.");
            }

            // Returns the concatenated path, not the normalized full path used by the check.
            return photoPath;
        }

        private static bool IsInsidePhotoFolder(string photoFolder, string photoPath)
        {
            // Adding "_" makes GetDirectoryName return the folder itself when the setting ends
            // with a separator ("C:\photos\_" gives "C:\photos"), and its parent when it does not
            // ("C:\photos_" gives "C:\").
            string baseDir = Path.GetDirectoryName(Path.GetFullPath(photoFolder + "_"));
            // The trailing separator stops a sibling such as "C:\photos2\" from passing the prefix
            // test.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(photoPath);
            // GetFullPath resolves ".." first, so a name like "..\x" lands outside and fails. Case
            // is ignored, so "C:\Photos\x.jpg" is accepted.
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }
    }
}
