/*
 * Drives the DataService endpoint at localhost:8733 over a basic HTTP WCF channel, seeding users
 * and list rows through the Backend helpers and raw SQL, then checking what each operation
 * returns. Every call opens its own channel through Client(), so nothing carries over from one
 * request to the next except what the service keeps in the database or on disk. Most tests pair a
 * writer with a reader: SetUserMessage with GetUserMessages, SetDeActivePersonList with
 * GetActivePersonList, and the chat client's SaveImageFile with GetImageStream.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ChatApplication;
using SharedDataContract;
using Xunit;

namespace Backend.Tests
{
    /// <summary>The client's view of DataService's contract.</summary>
    [ServiceContract(Namespace = "", Name = "DataService")]
    public interface IDataService
    {
        /// <summary>
        /// Increment1 returns a counter value, and the test below expects it to rise by one on each
        /// call.
        /// </summary>
        [OperationContract] int Increment1();
        /// <summary>
        /// The Person arguments in these operations are sent with only Name set by the tests.
        /// </summary>
        [OperationContract] List<Person> GetPersonList(Person personname);
        [OperationContract] List<Person> GetActivePersonList(Person personname);
        [OperationContract] void SetDeActivePersonList(Person personname);
        [OperationContract] List<UserMessage> GetUserMessages(string personname);
        [OperationContract] void SetUserMessage(Person personFrom, Person personTo, string subject, string message);
        [OperationContract] List<Person> GetSearchPersonList(string personname, string personfirstname, string personlastname);
        /// <summary>
        /// Takes a path on the server side, such as the one returned by SaveImageFile.
        /// </summary>
        [OperationContract] byte[] GetImageStream(string filePath);
    }

    /// <summary>DataService's jobs, called over HTTP.</summary>
    public class DataServiceTests
    {
        /// <summary>
        /// Builds a new channel on every call, using a default BasicHttpBinding and the fixed
        /// address.
        /// </summary>
        public static IDataService Client()
        {
            return new ChannelFactory<IDataService>(new BasicHttpBinding(), "http://localhost:8733/DataService").CreateChannel();
        }

        [Fact]
        public void Increment1CountsUpCallByCall()
        {
            // The counter may already be above zero, so only the step is checked: if the first
            // call returns 7, the second must return 8.
            int first = Client().Increment1();
            Assert.Equal(first + 1, Client().Increment1());
        }

        [Fact]
        public void GetPersonListReturnsTheUsersOnTheList()
        {
            // Bob is added as an active user and put on Amy's list, so GetPersonList for Amy must
            // return Bob alone, with IsActive taken from his user row.
            string amy = Backend.NewName("amy"), bob = Backend.NewName("bob");
            Backend.AddActiveUser(bob);
            Backend.Query("INSERT INTO tbl_UserList (User_Name, List_User_Name) VALUES (@amy, @bob)", "@amy", amy, "@bob", bob);
            Person person = Client().GetPersonList(new Person { Name = amy }).Single();
            Assert.Equal(bob, person.Name);
            Assert.True(person.IsActive);
        }

        [Fact]
        public void GetActivePersonListFindsActiveWatchersUntilTheyAreDeActivated()
        {
            string amy = Backend.NewName("amy"), bob = Backend.NewName("bob");
            Backend.AddActiveUser(amy);
            // Here Amy is the active user and the list row runs from Amy to Bob, yet the lookup is
            // by Bob: GetActivePersonList returns the active users who have the given person on
            // their lists.
            Backend.Query("INSERT INTO tbl_UserList (User_Name, List_User_Name) VALUES (@amy, @bob)", "@amy", amy, "@bob", bob);
            Assert.Equal(amy, Client().GetActivePersonList(new Person { Name = bob }).Single().Name);
            // Once Amy is deactivated she must drop out of Bob's watchers, so the same query comes
            // back empty.
            Client().SetDeActivePersonList(new Person { Name = amy });
            Assert.Empty(Client().GetActivePersonList(new Person { Name = bob }));
        }

        [Fact]
        public void SetUserMessageKeepsAMessageThatGetUserMessagesReturns()
        {
            string amy = Backend.NewName("amy"), bob = Backend.NewName("bob");
            // Neither name is added as a user first, and the test still expects the message to be
            // stored and read back with all four fields in the order they were sent.
            Client().SetUserMessage(new Person { Name = amy }, new Person { Name = bob }, "subject", "text");
            UserMessage message = Client().GetUserMessages(bob).Single();
            Assert.Equal(new[] { amy, bob, "subject", "text" }, new[] { message.FromName, message.ToName, message.Subject, message.Message });
        }

        [Fact]
        public void GetSearchPersonListMatchesTheNameParts()
        {
            // Both users share the stem and the last name Lind, so searching by stem and Lind
            // finds two; an empty last name with the first-name fragment Bor narrows the result to
            // Boris alone, which means empty strings act as no filter.
            string stem = Backend.NewName("srch");
            Backend.AddActiveUser(stem + "a", "Anna", "Lind");
            Backend.AddActiveUser(stem + "b", "Boris", "Lind");
            Assert.Equal(2, Client().GetSearchPersonList(stem, "", "Lind").Count);
            Assert.Equal(stem + "b", Client().GetSearchPersonList(stem, "Bor", "").Single().Name);
        }

        [Fact]
        public void GetImageStreamReadsAPhotoButNoFileOutsideThePhotoFolder()
        {
            string name = Backend.NewName("img");
            // The photo is written through the chat client's own service, and the path it returns
            // is passed straight to GetImageStream; a path outside the photo folder must end in a
            // fault rather than file bytes.
            string path = new ChatClient(name).Service.SaveImageFile(name, new byte[] { 4, 5 });
            Assert.Equal(new byte[] { 4, 5 }, Client().GetImageStream(path));
            Assert.ThrowsAny<FaultException>(() => Client().GetImageStream("/etc/hostname"));
        }
    }
}
