/*
 * Declares the duplex WCF contract for the chat service. Clients call IOnlineService operations,
 * and the service pushes notifications back through IChatCallback on the same channel, as
 * CallbackContract names it. Every callback is one-way and split into a Begin/End pair under the
 * asynchronous pattern, so the service can raise presence, whisper and video events without
 * waiting for the client. Every service operation is two-way, so the caller blocks until the reply
 * or a fault comes back. All of them except Increment declare ChatFaultContract as their fault
 * type.
 */
using SharedDataContract;
using System;
using System.ServiceModel;


namespace ChatApplication
{
    /// <summary>
    /// Chat Callback Service - Operation Contract
    /// </summary>
    #region CallBack Interface

    public interface IChatCallback
    {
        /// <summary>
        /// With AsyncPattern set, WCF treats BeginUserEnter and EndUserEnter as one operation named
        /// UserEnter, so each Begin method needs its matching End method with the same suffix.
        /// </summary>
        [OperationContract(IsOneWay = true, AsyncPattern = true)]
        IAsyncResult BeginUserEnter(SharedDataContract.Person person, AsyncCallback callback, Object state);
        void EndUserEnter(IAsyncResult result);

        [OperationContract(IsOneWay = true, AsyncPattern = true)]
        IAsyncResult BeginUserActive(SharedDataContract.Person person, AsyncCallback callback, Object state);
        void EndUserActive(IAsyncResult result);

        [OperationContract(IsOneWay = true, AsyncPattern = true)]
        IAsyncResult BeginUserDeActive(SharedDataContract.Person person, AsyncCallback callback, Object state);
        void EndUserDeActive(IAsyncResult result);

        [OperationContract(IsOneWay = true, AsyncPattern = true)]
        IAsyncResult BeginWhisperReceive(SharedDataContract.Person from, string msg, AsyncCallback callback, Object state);
        void EndWhisperReceive(IAsyncResult result);

        [OperationContract(IsOneWay = true, AsyncPattern = true)]
        IAsyncResult BeginReceiveVideo(SharedDataContract.Person personfrom, VideoFrame content, AsyncCallback callback, Object state);
        void EndReceiveVideo(IAsyncResult result);

        [OperationContract(IsOneWay = true, AsyncPattern = true)]
        IAsyncResult BeginAddUserList(SharedDataContract.Person person, AsyncCallback callback, Object state);
        void EndAddUserList(IAsyncResult result);
        
        [OperationContract(IsOneWay = true, AsyncPattern = true)]
        IAsyncResult BeginUserLeave(SharedDataContract.Person person, AsyncCallback callback, Object state);
        void EndUserLeave(IAsyncResult result);
    }

    #endregion

    /// <summary>
    /// Chat Service - Service Contract
    /// </summary>
    
    [ServiceContract(CallbackContract=typeof(IChatCallback))]
    public interface IOnlineService
    {
        /// <summary>
        /// The whole image travels as one byte array in a single message, so the binding's message
        /// size limits cap how large an image can be.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ChatFaultContract))]
        string SaveImageFile(string fileName, byte[] stream);
        /// <summary>
        /// IsInitiating lets this call open a session on a sessionful binding, and IsTerminating
        /// false keeps that session, and with it the callback channel, open afterwards.
        /// </summary>
        [FaultContract(typeof(ChatFaultContract))]
        [OperationContract(IsOneWay = false, IsInitiating = true, IsTerminating = false)]
        void Join(SharedDataContract.Person name, SharedDataContract.Person newperson);

        [OperationContract(IsOneWay = false, IsInitiating = true, IsTerminating = false)]
        [FaultContract(typeof(ChatFaultContract))]
        void AddUser(SharedDataContract.Person name, SharedDataContract.Person newperson);

        [OperationContract(IsOneWay = false, IsInitiating = true, IsTerminating = false)]
        [FaultContract(typeof(ChatFaultContract))]
        void RemoveUser(SharedDataContract.Person name, SharedDataContract.Person newperson);

        [OperationContract(IsOneWay = false, IsInitiating = true, IsTerminating = false)]
        [FaultContract(typeof(ChatFaultContract))]
        void GetPersonList(SharedDataContract.Person name);

        [OperationContract(IsOneWay = false)]
        [FaultContract(typeof(ChatFaultContract))]
        void Subscribe(SharedDataContract.Person activeperson);

        [OperationContract(IsOneWay = false)]
        [FaultContract(typeof(ChatFaultContract))]
        void UnSubscribe(SharedDataContract.Person activeperson);
        /// <summary>
        /// UnJoin is not marked IsTerminating, so leaving does not close the session.
        /// </summary>
        [FaultContract(typeof(ChatFaultContract))]
        [OperationContract(IsOneWay = false)]
        void UnJoin(SharedDataContract.Person actualperson, SharedDataContract.Person addedperson);

        [OperationContract(IsOneWay = false)]
        [FaultContract(typeof(ChatFaultContract))]
        void Whisper(SharedDataContract.Person to, SharedDataContract.Person from, string msg);

        [OperationContract(IsOneWay = false)]
        [FaultContract(typeof(ChatFaultContract))]
        void PublishVideo(SharedDataContract.Person personTo, SharedDataContract.Person personfrom, VideoFrame content);

        /// <summary>
        /// Unlike the other operations, Increment declares its faults with a plain String as the
        /// detail type.
        /// </summary>
        [FaultContract(typeof(String))] 
        [OperationContract]
        int Increment();
                       
    }
}
