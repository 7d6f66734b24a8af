/*
 * Carries an error message and its type to clients as a data contract, with a ready-to-show text
 * built from the message.
 */
using System;
using System.Runtime.Serialization;

namespace ChatApplication
{
    [Serializable]
    [DataContract]
    public class ChatFaultContract
    {
        public ChatFaultContract(string Message, string Type)
        {
            this.Message = Message;
            this.Type = Type;
        }

        public ChatFaultContract() { }

        [DataMember]
        public String Message
        {
            get;
            set;
        }

        [DataMember]
        public String Type
        {
            get;
            set;
        }

        [DataMember]
        public String UserMessage
        {
            get
            {
                // This is recomputed on every read, so a null Message yields just the prefix.
                return "The following error has occured: " + this.Message;
            }
            // The setter ignores any value, but it must exist for the data-contract serializer to
            // accept the member.
            set
            {

            }
        }
    }
}
