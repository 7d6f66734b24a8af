/*
 * Gives Entity Framework access through an ObjectContext to one entity set, vw_UserActiveDetails,
 * in the OnlineChatEntities1 container. The context can be built from a named configuration entry,
 * from an explicit connection string or from an existing EntityConnection, and every constructor
 * turns on lazy loading. The entity set is created on first access and then cached. The entity
 * class reports each property change to the context's change tracker around the field write. Four
 * non-nullable properties form the entity key, and the other strings accept null.
 */
using System;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Yo.Web.Services
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    public class OnlineChatEntities1 : ObjectContext
    {
        #region Constructors
    
        /// <summary>
        /// Initializes a new OnlineChatEntities1 object using the connection string found in the 'OnlineChatEntities1' section of the application configuration file.
        /// </summary>
        public OnlineChatEntities1() : 
                base("name=OnlineChatEntities1", "OnlineChatEntities1")
        {
            // Each constructor sets this, so navigation loading behaves the same whichever
            // constructor built the context.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Initialize a new OnlineChatEntities1 object.
        /// </summary>
        public OnlineChatEntities1(string connectionString) : 
                base(connectionString, "OnlineChatEntities1")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Initialize a new OnlineChatEntities1 object.
        /// </summary>
        public OnlineChatEntities1(EntityConnection connection) : 
                base(connection, "OnlineChatEntities1")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
        #endregion

        #region ObjectSet Properties

        /// <summary>
        /// Cache for the ObjectSet; it stays null until the property is first read.
        /// </summary>
        private ObjectSet<vw_UserActiveDetails> _vw_UserActiveDetails;
        public ObjectSet<vw_UserActiveDetails> vw_UserActiveDetails
        {
            get
            {
                // Creates the set once per context instance, and later reads return the same
                // object.
                if ((_vw_UserActiveDetails == null))
                {
                    // The string must match the entity set name in the container's model, or
                    // creation fails.
                    _vw_UserActiveDetails = base.CreateObjectSet<vw_UserActiveDetails>("vw_UserActiveDetails");
                }
                return _vw_UserActiveDetails;
            }
        }

        #endregion

        #region AddTo Methods
    
        /// <summary>
        /// Deprecated Method for adding a new object to the vw_UserActiveDetails EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTovw_UserActiveDetails(vw_UserActiveDetails vw_UserActiveDetails)
        {
            // Adds the object to the context in the Added state; it is written to the store only
            // when SaveChanges runs.
            base.AddObject("vw_UserActiveDetails", vw_UserActiveDetails);
        }

        #endregion

    }
    

    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="OnlineChatModel", Name="vw_UserActiveDetails")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class vw_UserActiveDetails : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new vw_UserActiveDetails object.
        /// </summary>
        /// <param name="user_Id">Initial value of the User_Id property.</param>
        /// <param name="user_Name">Initial value of the User_Name property.</param>
        /// <param name="email">Initial value of the Email property.</param>
        /// <param name="user_Active">Initial value of the User_Active property.</param>
        public static vw_UserActiveDetails Createvw_UserActiveDetails(int user_Id, string user_Name, string email, bool user_Active)
        {
            // Sets only the four non-nullable key properties; First_Name, Last_Name, User_Country,
            // User_States and Image_Url stay null until set.
            vw_UserActiveDetails vw_UserActiveDetails = new vw_UserActiveDetails();
            vw_UserActiveDetails.User_Id = user_Id;
            vw_UserActiveDetails.User_Name = user_Name;
            vw_UserActiveDetails.Email = email;
            vw_UserActiveDetails.User_Active = user_Active;
            return vw_UserActiveDetails;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int User_Id
        {
            get
            {
                return _User_Id;
            }
            set
            {
                // Key properties skip the notifications when the value is unchanged, so assigning
                // the same value does not mark the entity modified.
                if (_User_Id != value)
                {
                    // The Changing call must come before the write and the Changed call after it,
                    // so the tracker can record the original value and then the new one.
                    ReportPropertyChanging("User_Id");
                    _User_Id = StructuralObject.SetValidValue(value, "User_Id");
                    ReportPropertyChanged("User_Id");
                }
            }
        }
        /// <summary>
        /// User_Id, User_Name, Email and User_Active are all flagged EntityKeyProperty, so two rows
        /// are the same entity only when all four match.
        /// </summary>
        private int _User_Id;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public string User_Name
        {
            get
            {
                return _User_Name;
            }
            set
            {
                // String inequality compares contents, so assigning an equal string from another
                // instance raises no notifications.
                if (_User_Name != value)
                {
                    ReportPropertyChanging("User_Name");
                    // Passing false marks the value as non-nullable, so assigning null throws a
                    // ConstraintException instead of storing it.
                    _User_Name = StructuralObject.SetValidValue(value, false, "User_Name");
                    ReportPropertyChanged("User_Name");
                }
            }
        }
        private string _User_Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string First_Name
        {
            get
            {
                return _First_Name;
            }
            set
            {
                // Nullable properties have no equality guard, so even re-assigning the current
                // value raises both notifications.
                ReportPropertyChanging("First_Name");
                // Passing true allows null, matching IsNullable=true on the attribute.
                _First_Name = StructuralObject.SetValidValue(value, true, "First_Name");
                ReportPropertyChanged("First_Name");
            }
        }
        private string _First_Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Last_Name
        {
            get
            {
                return _Last_Name;
            }
            set
            {
                ReportPropertyChanging("Last_Name");
                _Last_Name = StructuralObject.SetValidValue(value, true, "Last_Name");
                ReportPropertyChanged("Last_Name");
            }
        }
        private string _Last_Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public string Email
        {
            get
            {
                return _Email;
            }
            set
            {
                if (_Email != value)
                {
                    ReportPropertyChanging("Email");
                    _Email = StructuralObject.SetValidValue(value, false, "Email");
                    ReportPropertyChanged("Email");
                }
            }
        }
        private string _Email;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string User_Country
        {
            get
            {
                return _User_Country;
            }
            set
            {
                ReportPropertyChanging("User_Country");
                _User_Country = StructuralObject.SetValidValue(value, true, "User_Country");
                ReportPropertyChanged("User_Country");
            }
        }
        private string _User_Country;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string User_States
        {
            get
            {
                return _User_States;
            }
            set
            {
                ReportPropertyChanging("User_States");
                _User_States = StructuralObject.SetValidValue(value, true, "User_States");
                ReportPropertyChanged("User_States");
            }
        }
        private string _User_States;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public bool User_Active
        {
            get
            {
                return _User_Active;
            }
            set
            {
                if (_User_Active != value)
                {
                    ReportPropertyChanging("User_Active");
                    // For a bool, SetValidValue only passes the value through; the equality guard
                    // above is what suppresses no-op changes.
                    _User_Active = StructuralObject.SetValidValue(value, "User_Active");
                    ReportPropertyChanged("User_Active");
                }
            }
        }
        private bool _User_Active;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Image_Url
        {
            get
            {
                return _Image_Url;
            }
            set
            {
                ReportPropertyChanging("Image_Url");
                // Image_Url holds only the path text; nothing here loads the file it names.
                _Image_Url = StructuralObject.SetValidValue(value, true, "Image_Url");
                ReportPropertyChanged("Image_Url");
            }
        }
        private string _Image_Url;

        #endregion

    
    }

    #endregion

    
}
