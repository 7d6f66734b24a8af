using System.Data.Objects;
using System.Data.EntityClient;
using System.Xml.Serialization;

namespace Yo.Web.Services
{
    public partial class OnlineChatEntities1 : ObjectContext
    {
        #region Constructors

        public OnlineChatEntities1()
            : base("name=OnlineChatEntities1", "OnlineChatEntities1")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        public OnlineChatEntities1(string connectionString)
            : base(connectionString, "OnlineChatEntities1")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        public OnlineChatEntities1(EntityConnection connection)
            : base(connection, "OnlineChatEntities1")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        #endregion

        #region ObjectSet Properties
    
        public ObjectSet<vw_UserActiveDetails> vw_UserActiveDetails
        {
            get { return _vw_UserActiveDetails  ?? (_vw_UserActiveDetails = CreateObjectSet<vw_UserActiveDetails>("vw_UserActiveDetails")); }
        }
        private ObjectSet<vw_UserActiveDetails> _vw_UserActiveDetails;

        #endregion

        #region AddTo Methods
    
        public void AddTovw_UserActiveDetails(vw_UserActiveDetails vw_UserActiveDetails)
        {
            base.AddObject("vw_UserActiveDetails", vw_UserActiveDetails);
        }

        #endregion

    }
}
