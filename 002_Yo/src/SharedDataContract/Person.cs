using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SharedDataContract
{
    /// <summary>
    /// A chat user as the services and their client share it.
    /// </summary>
    [DataContract]
    public class Person
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool IsActive { get; set; }

        [DataMember]
        public string ImageURL { get; set; }

        /// <summary>
        /// Matches persons by name without regard to case.
        /// </summary>
        public static IEqualityComparer<Person> GetEqualityComparer()
        {
            return new NameComparer();
        }

        private class NameComparer : IEqualityComparer<Person>
        {
            public bool Equals(Person x, Person y)
            {
                return string.Equals(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
            }

            public int GetHashCode(Person obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name);
            }
        }
    }
}
