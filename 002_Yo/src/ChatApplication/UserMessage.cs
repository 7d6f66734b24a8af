/*
 * Holds one stored chat message as a data contract: the sender and recipient names, the subject,
 * the text and the creation time. DataService fills it from database rows and returns it to
 * clients.
 */
using System;
using System.Runtime.Serialization;

namespace ChatApplication
{
    [DataContract]
    public class UserMessage
    {
        private string subject;

        private string message;

        private string fromName;

        private string toName;

        private DateTime createddate;

        [DataMember]
        public string FromName
        {
            get { return this.fromName; }
            set { this.fromName = value; }
        }

        [DataMember]
        public string ToName
        {
            get { return this.toName; }
            set { this.toName = value; }
        }

        [DataMember]
        public string Subject
        {
            get { return this.subject; }
            set { this.subject = value; }
        }

        [DataMember]
        public string Message
        {
            get { return this.message; }
            set { this.message = value; }
        }

        /// <summary>
        /// A DateTime cannot be null, so if it is never set it stays at DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime CreatedDate
        {
            get { return this.createddate; }
            set { this.createddate = value; }
        }
    }
}
