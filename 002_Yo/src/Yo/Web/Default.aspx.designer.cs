namespace Yo.Web
{
    public partial class Default
    {
        /// <summary>
        /// Head1 control.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        /// <summary>
        /// form1 control.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        /// <summary>
        /// ParamInitParams control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Literal ParamInitParams;
    }
}
