/*
 * Pairs a client's channel session ID with its Person, as a serializable data contract.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using SharedDataContract;

namespace ChatApplication
{
    [DataContract]
    public class PersonInfo
    {
        [DataMember]
        public string SessionID { get; set; }

        [DataMember]
        public Person CurrentPerson { get; set; }
    }
}
