using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ServiceModel.DomainServices.Hosting;
using System.ServiceModel.DomainServices.Server;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;

namespace Yo.Web
{
    public partial class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // No caching, so every load rebuilds InitParams from the current configuration.
            Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
            this.SaveSilverlightDeploymentSettings(ParamInitParams);
        }

        /// <summary>
        /// SaveSilverlightDeploymentSettings
        /// </summary>
        /// <param name="litSettings">Literal</param>
        private void SaveSilverlightDeploymentSettings(Literal litSettings)
        {
            // Name/Value pairs are added to the InitParams dictionary in Silverlight. It retrieves the 
            // settings from the NameValueCollection on the server and combines them with existing InitParams
            // settings.
            NameValueCollection appSettings = System.Configuration.ConfigurationManager.AppSettings;
            StringBuilder settings = new StringBuilder();
            // All app settings become "key=value" pairs, joined by commas inside one attribute.
            // Keys and values are written as-is, so they must not contain ',', '=' or '"'.
            settings.Append("<param name=\"InitParams\" value=\"");

            int count = appSettings.Count;
            for (int i = 0; i < count; i++)
            {
                string key = appSettings.GetKey(i);
                settings.Append(key);
                settings.Append("=");
                
                // Image path settings are replaced by the image folder derived from
                // the application's physical path.
                if (key == "photoPath" || key == "ImageGalleryAbsPath" || key == "DummyImgPath")
                {
                    // TrimEnd makes GetDirectoryName return the parent folder, e.g. "C:\site\Web\"
                    // gives "C:\site\yoimage\".
                    string imageValue = Path.Combine(Path.GetDirectoryName(Request.PhysicalApplicationPath.TrimEnd('/', '\\')), "yoimage") + Path.DirectorySeparatorChar;
                    if (key == "DummyImgPath")
                    {
                        // DummyImgPath becomes that folder plus "dummy.jpg".
                        imageValue = imageValue + "dummy.jpg";
                    }

                    settings.Append(imageValue);
                }
                else
                {
                    settings.Append(appSettings[i]);
                }

                settings.Append(",");
            }

            // Removes the comma after the last pair.
            settings.Remove(settings.Length - 1, 1);
            settings.Append("\" />");
            litSettings.Text = settings.ToString();
        }
    }
}
