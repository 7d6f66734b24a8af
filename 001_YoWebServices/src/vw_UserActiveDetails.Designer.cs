using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;
namespace Yo.Web.Services
{
    [Serializable()]
    [DataContract(IsReference = true)]
    [EdmEntityTypeAttribute(NamespaceName = "OnlineChatModel", Name = "vw_UserActiveDetails")]
    public partial class vw_UserActiveDetails : EntityObject
    {
        public static vw_UserActiveDetails Createvw_UserActiveDetails(global::System.Int32 user_Id, global::System.String user_Name, global::System.String email, global::System.Boolean user_Active)
        {
            vw_UserActiveDetails vw_UserActiveDetails = new vw_UserActiveDetails();
            vw_UserActiveDetails.User_Id = user_Id;
            vw_UserActiveDetails.User_Name = user_Name;
            vw_UserActiveDetails.Email = email;
            vw_UserActiveDetails.User_Active = user_Active;
            return vw_UserActiveDetails;
        }

        [DataMember()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        public global::System.Int32 User_Id
        {
            get
            {
                return _User_Id;
            }
            set
            {
                if (_User_Id != value)
                {
                    OnUser_IdChanging(value);
                    ReportPropertyChanging("User_Id");
                    _User_Id = StructuralObject.SetValidValue(value, "User_Id");
                    ReportPropertyChanged("User_Id");
                    OnUser_IdChanged();
                }
            }
        }
        private global::System.Int32 _User_Id;
        partial void OnUser_IdChanging(global::System.Int32 value);
        partial void OnUser_IdChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMember()]
        public global::System.String User_Name
        {
            get
            {
                return _User_Name;
            }
            set
            {
                if (_User_Name != value)
                {
                    OnUser_NameChanging(value);
                    ReportPropertyChanging("User_Name");
                    _User_Name = StructuralObject.SetValidValue(value, false, "User_Name");
                    ReportPropertyChanged("User_Name");
                    OnUser_NameChanged();
                }
            }
        }
        private global::System.String _User_Name;
        partial void OnUser_NameChanging(global::System.String value);
        partial void OnUser_NameChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMember()]
        public global::System.String First_Name
        {
            get
            {
                return _First_Name;
            }
            set
            {
                OnFirst_NameChanging(value);
                ReportPropertyChanging("First_Name");
                _First_Name = StructuralObject.SetValidValue(value, true, "First_Name");
                ReportPropertyChanged("First_Name");
                OnFirst_NameChanged();
            }
        }
        private global::System.String _First_Name;
        partial void OnFirst_NameChanging(global::System.String value);
        partial void OnFirst_NameChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMember()]
        public global::System.String Last_Name
        {
            get
            {
                return _Last_Name;
            }
            set
            {
                OnLast_NameChanging(value);
                ReportPropertyChanging("Last_Name");
                _Last_Name = StructuralObject.SetValidValue(value, true, "Last_Name");
                ReportPropertyChanged("Last_Name");
                OnLast_NameChanged();
            }
        }
        private global::System.String _Last_Name;
        partial void OnLast_NameChanging(global::System.String value);
        partial void OnLast_NameChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMember()]
        public global::System.String Email
        {
            get
            {
                return _Email;
            }
            set
            {
                if (_Email != value)
                {
                    OnEmailChanging(value);
                    ReportPropertyChanging("Email");
                    _Email = StructuralObject.SetValidValue(value, false, "Email");
                    ReportPropertyChanged("Email");
                    OnEmailChanged();
                }
            }
        }
        private global::System.String _Email;
        partial void OnEmailChanging(global::System.String value);
        partial void OnEmailChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMember()]
        public global::System.String User_Country
        {
            get
            {
                return _User_Country;
            }
            set
            {
                OnUser_CountryChanging(value);
                ReportPropertyChanging("User_Country");
                _User_Country = StructuralObject.SetValidValue(value, true, "User_Country");
                ReportPropertyChanged("User_Country");
                OnUser_CountryChanged();
            }
        }
        private global::System.String _User_Country;
        partial void OnUser_CountryChanging(global::System.String value);
        partial void OnUser_CountryChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMember()]
        public global::System.String User_States
        {
            get
            {
                return _User_States;
            }
            set
            {
                OnUser_StatesChanging(value);
                ReportPropertyChanging("User_States");
                _User_States = StructuralObject.SetValidValue(value, true, "User_States");
                ReportPropertyChanged("User_States");
                OnUser_StatesChanged();
            }
        }
        private global::System.String _User_States;
        partial void OnUser_StatesChanging(global::System.String value);
        partial void OnUser_StatesChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMember()]
        public global::System.Boolean User_Active
        {
            get
            {
                return _User_Active;
            }
            set
            {
                if (_User_Active != value)
                {
                    OnUser_ActiveChanging(value);
                    ReportPropertyChanging("User_Active");
                    _User_Active = StructuralObject.SetValidValue(value, "User_Active");
                    ReportPropertyChanged("User_Active");
                    OnUser_ActiveChanged();
                }
            }
        }
        private global::System.Boolean _User_Active;
        partial void OnUser_ActiveChanging(global::System.Boolean value);
        partial void OnUser_ActiveChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMember()]
        public global::System.String Image_Url
        {
            get
            {
                return _Image_Url;
            }
            set
            {
                OnImage_UrlChanging(value);
                ReportPropertyChanging("Image_Url");
                _Image_Url = StructuralObject.SetValidValue(value, true, "Image_Url");
                ReportPropertyChanged("Image_Url");
                OnImage_UrlChanged();
            }
        }
        private global::System.String _Image_Url;
        partial void OnImage_UrlChanging(global::System.String value);
        partial void OnImage_UrlChanged();

    }
}
