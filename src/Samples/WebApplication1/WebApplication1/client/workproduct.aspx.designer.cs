namespace WebApplication1
{
    public partial class workproduct
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::Syncfusion.JavaScript.Web.Grid ProductGrid;

        protected global::System.Web.UI.UpdatePanel UpdatePanel2;

        protected global::Syncfusion.JavaScript.Web.Grid MaterialGrid;
    }
}
