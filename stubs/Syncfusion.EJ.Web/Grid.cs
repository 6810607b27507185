// Stands in for Syncfusion's Essential JS 1 Grid for ASP.NET Web Forms, which no registry serves here:
// a server control that renders the bound list as a table of inputs and raises the server edit events on post back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace Syncfusion.JavaScript
{
    public class GridEventArgs : EventArgs
    {
        public string EventType { get; set; }
        public Dictionary<string, object> Arguments { get; set; }
    }
}

namespace Syncfusion.JavaScript.Web
{
    public class Grid : Control, IPostBackEventHandler
    {
        List<object> rows = new List<object>();

        public object DataSource { get; set; }

        public event EventHandler<GridEventArgs> ServerEditRow;
        public event EventHandler<GridEventArgs> ServerAddRow;
        public event EventHandler<GridEventArgs> ServerDeleteRow;

        public override void DataBind()
        {
            rows = ((IEnumerable)DataSource).Cast<object>().ToList();
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            var arguments = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(eventArgument);
            var e = new GridEventArgs { EventType = (string)arguments["action"], Arguments = arguments };
            var handler = e.EventType == "endEdit" ? ServerEditRow : e.EventType == "endAdd" ? ServerAddRow : ServerDeleteRow;
            if (handler != null)
                handler(this, e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.GetPostBackEventReference(this, "");
        }

        // Each button posts back {"action": ..., "data": {the fields of its row}}, int fields as numbers.
        string Button(string text, string action)
        {
            return "<input type=\"button\" value=\"" + text + "\" onclick=\"var d={},c=this.parentNode.parentNode.getElementsByTagName('input');"
                + "for(var i=0;i<c.length;i++){var f=c[i].getAttribute('data-f');if(f)d[f]=c[i].getAttribute('data-n')?+c[i].value:c[i].value}"
                + "__doPostBack('" + UniqueID + "',JSON.stringify({action:'" + action + "',data:d}))\" />";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            PropertyInfo[] columns = DataSource.GetType().GetGenericArguments()[0].GetProperties();
            writer.Write("<table id=\"" + ClientID + "\"><tr>");
            foreach (PropertyInfo column in columns)
                writer.Write("<th>" + column.Name + "</th>");
            writer.Write("<th></th></tr>");
            foreach (object row in rows.Concat(new object[] { null }))
            {
                writer.Write("<tr>");
                foreach (PropertyInfo column in columns)
                    writer.Write("<td><input type=\"text\" data-f=\"" + column.Name + (column.PropertyType == typeof(int) ? "\" data-n=\"1" : "")
                        + "\" value=\"" + HttpUtility.HtmlAttributeEncode(row == null ? "" : Convert.ToString(column.GetValue(row, null))) + "\" /></td>");
                writer.Write("<td>" + (row == null ? Button("Add", "endAdd") : Button("Update", "endEdit") + Button("Delete", "endDelete")) + "</td></tr>");
            }
            writer.Write("</table>");
        }
    }
}
