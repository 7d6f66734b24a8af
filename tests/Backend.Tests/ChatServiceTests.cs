/*
 * Tests of OnlineService called over net.tcp through ChatClient, checking the callback lines it
 * records and, through Backend.Query, the rows in the database. Users and list rows are inserted
 * straight into the tables under fresh names from NewName, so no test sees another test's data.
 * Online adds an active user and makes GetPersonList the first call on its channel before a test
 * acts. One test skips the typed proxy and exchanges raw messages to read a fault.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using ChatApplication;
using SharedDataContract;
using Xunit;

namespace Backend.Tests
{
    /// <summary>OnlineService's jobs, called over net.tcp as the client app calls them.</summary>
    public class ChatServiceTests
    {
        /// <summary>
        /// GetPersonList is the first operation on the channel, so the duplex channel is open
        /// before the test goes on.
        /// </summary>
        private static ChatClient Online(string name)
        {
            Backend.AddActiveUser(name);
            ChatClient client = new ChatClient(name);
            client.Service.GetPersonList(client.Me);
            return client;
        }

        private static void PutOnList(string owner, string other)
        {
            // This inserts only the list row and does not check that the other user has a
            // tbl_UserDetails row; the RemoveUser test relies on that.
            Backend.Query("INSERT INTO tbl_UserList (User_Name, List_User_Name) VALUES (@owner, @other)", "@owner", owner, "@other", other);
        }

        [Fact]
        public void GetPersonListSendsUserEnterForEachPersonOnTheList()
        {
            string amy = Backend.NewName("amy"), bob = Backend.NewName("bob"), cat = Backend.NewName("cat");
            Backend.AddActiveUser(bob);
            Backend.AddActiveUser(cat);
            Backend.AddActiveUser(amy);
            // Both list rows exist before amy's client makes its first call, so GetPersonList
            // finds them.
            PutOnList(amy, bob);
            PutOnList(amy, cat);
            ChatClient client = new ChatClient(amy);
            client.Service.GetPersonList(client.Me);
            // WaitFor searches everything received, so the two UserEnter callbacks may come in
            // either order.
            client.WaitFor("UserEnter " + bob);
            client.WaitFor("UserEnter " + cat);
        }

        [Fact]
        public void AddUserPutsTheOtherOnMyListAndTellsMe()
        {
            ChatClient amy = Online(Backend.NewName("amy"));
            string bob = Backend.NewName("bob");
            Backend.AddActiveUser(bob);
            // bob's details row is inserted before AddUser runs.
            amy.Service.AddUser(amy.Me, new Person { Name = bob, IsActive = true });
            amy.WaitFor("UserEnter " + bob);
            amy.WaitFor("AddUserList " + bob);
            // Exactly one row must exist, so AddUser must not store the pair twice.
            Assert.Equal(1, Backend.Query("SELECT * FROM tbl_UserList WHERE User_Name = @me AND List_User_Name = @bob", "@me", amy.Me.Name, "@bob", bob).Rows.Count);
        }

        [Fact]
        public void RemoveUserTakesTheOtherOffMyListAndSendsUserLeave()
        {
            ChatClient amy = Online(Backend.NewName("amy"));
            string bob = Backend.NewName("bob");
            PutOnList(amy.Me.Name, bob);
            amy.Service.RemoveUser(amy.Me, new Person { Name = bob });
            amy.WaitFor("UserLeave " + bob);
            // amy's list held only bob, so no row at all may remain.
            Assert.Equal(0, Backend.Query("SELECT * FROM tbl_UserList WHERE User_Name = @me", "@me", amy.Me.Name).Rows.Count);
        }

        [Fact]
        public void JoinAndUnJoinSendUserEnterAndUserLeave()
        {
            ChatClient amy = Online(Backend.NewName("amy"));
            // bob has no database row and no client here; only the Person value goes to Join and
            // UnJoin.
            Person bob = new Person { Name = Backend.NewName("bob"), IsActive = true };
            amy.Service.Join(amy.Me, bob);
            amy.WaitFor("UserEnter " + bob.Name);
            amy.Service.UnJoin(amy.Me, bob);
            amy.WaitFor("UserLeave " + bob.Name);
        }

        [Fact]
        public void SubscribeTellsThoseWhoseListHoldsThePerson()
        {
            ChatClient amy = Online(Backend.NewName("amy"));
            ChatClient bob = Online(Backend.NewName("bob"));
            PutOnList(amy.Me.Name, bob.Me.Name);
            // bob subscribes on his own channel; amy learns of it only through her list row naming
            // bob.
            bob.Service.Subscribe(bob.Me);
            amy.WaitFor("UserActive " + bob.Me.Name);
        }

        [Fact]
        public void UnSubscribeMarksThePersonInactiveAndTellsThoseWatching()
        {
            ChatClient amy = Online(Backend.NewName("amy"));
            ChatClient bob = Online(Backend.NewName("bob"));
            PutOnList(amy.Me.Name, bob.Me.Name);
            bob.Service.UnSubscribe(bob.Me);
            amy.WaitFor("UserDeActive " + bob.Me.Name);
            // A bit column comes back as a boxed bool, compared here with false. Rows[0] throws if
            // bob's row is missing.
            Assert.Equal(false, Backend.Query("SELECT User_Active FROM tbl_UserDetails WHERE User_Name = @bob", "@bob", bob.Me.Name).Rows[0][0]);
        }

        [Fact]
        public void WhisperReachesTheRecipientWithTheHostsAddresses()
        {
            ChatClient amy = Online(Backend.NewName("amy"));
            ChatClient bob = Online(Backend.NewName("bob"));
            amy.Service.Whisper(bob.Me, amy.Me, "hello");
            // Only the text up to " #" is fixed; what follows is not checked here.
            Assert.StartsWith("WhisperReceive " + amy.Me.Name + ": hello #", bob.WaitFor("WhisperReceive"));
        }

        [Fact]
        public void WhisperToAnInactivePersonIsKeptForLater()
        {
            ChatClient amy = Online(Backend.NewName("amy"));
            ChatClient bob = Online(Backend.NewName("bob"));
            // The recipient is marked inactive although bob's client is online. The test expects
            // both a live callback and a stored message.
            amy.Service.Whisper(new Person { Name = bob.Me.Name, IsActive = false }, amy.Me, "see you");
            bob.WaitFor("WhisperReceive " + amy.Me.Name + ": see you");
            // Single requires exactly one stored message, which the fresh name makes possible.
            UserMessage message = DataServiceTests.Client().GetUserMessages(bob.Me.Name).Single();
            Assert.Equal(amy.Me.Name, message.FromName);
            Assert.Equal("see you", message.Message);
        }

        [Fact]
        public void PublishVideoSendsTheFrameToTheRecipient()
        {
            ChatClient amy = Online(Backend.NewName("amy"));
            ChatClient bob = Online(Backend.NewName("bob"));
            // The six bytes fill 3 by 2 pixels, one byte each, and Base64 of bytes 1 to 6 is
            // AQIDBAUG.
            amy.Service.PublishVideo(bob.Me, amy.Me, new VideoFrame { Pixels = new byte[] { 1, 2, 3, 4, 5, 6 }, Width = 3, Height = 2 });
            Assert.Equal("ReceiveVideo " + amy.Me.Name + " 3x2 AQIDBAUG", bob.WaitFor("ReceiveVideo"));
        }

        [Fact]
        public void SaveImageFileWritesThePhotoAndReturnsItsPath()
        {
            string name = Backend.NewName("photo");
            // No user row is needed. The returned path is relative, and the file is read from
            // RunDir/chat/photos/<name>.jpg.
            string path = new ChatClient(name).Service.SaveImageFile(name, new byte[] { 9, 8, 7 });
            Assert.Equal("photos/" + name + ".jpg", path);
            Assert.Equal(new byte[] { 9, 8, 7 }, File.ReadAllBytes(Path.Combine(Backend.RunDir, "chat", path)));
        }

        /// <summary>
        /// Mono's client cannot read a binary SOAP 1.2 fault whose code has no prefix, so the
        /// request goes out on a bare channel and the fault is read as it came.
        /// </summary>
        [Fact]
        public void SaveImageFileRefusesANameThatClimbsOutOfThePhotoFolder()
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            IChannelFactory<IDuplexSessionChannel> factory = binding.BuildChannelFactory<IDuplexSessionChannel>();
            // A bare channel has no proxy to open it, so the factory and channel are opened by
            // hand.
            factory.Open();
            EndpointAddress address = new EndpointAddress("net.tcp://localhost:8732/OnlineService");
            IDuplexSessionChannel channel = factory.CreateChannel(address);
            channel.Open();
            // The body names the file ../../escaped, and "AQ==" is a one-byte stream.
            string body = "<SaveImageFile xmlns=\"http://tempuri.org/\"><fileName>../../escaped</fileName><stream>AQ==</stream></SaveImageFile>";
            Message request = Message.CreateMessage(binding.MessageVersion, "http://tempuri.org/IOnlineService/SaveImageFile", XmlReader.Create(new StringReader(body)));
            // These are the addressing headers a proxy would add: a MessageId, an anonymous
            // ReplyTo so the reply comes back on this channel, and To.
            request.Headers.MessageId = new UniqueId();
            request.Headers.ReplyTo = new EndpointAddress(EndpointAddress.AnonymousUri);
            request.Headers.To = address.Uri;
            channel.Send(request);
            // The test waits up to 30 seconds. Abort then drops the session without the closing
            // handshake.
            Message reply = channel.Receive(TimeSpan.FromSeconds(30));
            channel.Abort();

            Assert.True(reply.IsFault);
            XmlDictionaryReader reader = reply.GetReaderAtBodyContents();
            // The reader moves to the fault detail element in the data-contract namespace of
            // ChatApplication, where ReadObject can start.
            reader.ReadToDescendant("ChatFaultContract", "http://schemas.datacontract.org/2004/07/ChatApplication");
            ChatFaultContract fault = (ChatFaultContract)new DataContractSerializer(typeof(ChatFaultContract)).ReadObject(reader);
            Assert.StartsWith("Invalid file name.", fault.Message);
            // No file may appear two folders up, where the escaping name would have pointed.
            Assert.False(File.Exists(Path.Combine(Backend.RunDir, "escaped.jpg")));
        }

        [Fact]
        public void IncrementCountsUpCallByCall()
        {
            // No user row is needed. Only two consecutive calls on one channel are compared, so
            // the counter's starting value does not matter.
            IOnlineService service = new ChatClient(Backend.NewName("count")).Service;
            int first = service.Increment();
            Assert.Equal(first + 1, service.Increment());
        }
    }
}
