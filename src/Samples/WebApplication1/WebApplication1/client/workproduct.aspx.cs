/*
 * Keeps a product list and a material list in session state and shows them in two server grids
 * that are edited through grid callbacks. Page_Load restores or seeds the lists through
 * BindDataSource, binds both grids and writes the lists back to session. On a postback the edit
 * handlers run after load, so they find the lists there. Each grid's edit, add and delete handlers
 * pass the event type and row data to one shared method per list, which changes the session list
 * in place and rebinds its grid. A static page method reads the same session material list to
 * return the materials of chosen products.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using Syncfusion.JavaScript;
using Syncfusion.JavaScript.Web;
using System.Web.Services;

namespace WebApplication1
{
    public partial class workproduct : System.Web.UI.Page
    {
        public List<Products> Data;
        protected void Page_Load(object sender, EventArgs e)
        {
            // Must run before the session writes below, because on later requests it replaces the
            // fresh empty lists with the ones already in session.
            BindDataSource();
            // On the first request this stores the seeded lists; afterwards it stores the same
            // instances read back from session, so later edits to them persist.
            Session["DialogDataSource"] = product;
            Session["MaterialDataSource"] = material;
        }

        /// <summary>
        /// Initialized anew for every request because each request gets a new page instance; only
        /// session keeps data between requests.
        /// </summary>
        List<Products> product = new List<Products>();
        List<Materials> material = new List<Materials>();
        void BindDataSource()
        {
            // A missing session entry marks the first request of a session, the only time the two
            // sample products are created.
            if (Session["DialogDataSource"] == null)
            {
                // Seed rows get an empty Type.
                product.Add(new Products(10001, "ALFKI",string.Empty));
                product.Add(new Products(10002,"ANATR", string.Empty));                
            }
            else
            {
                product = (List<Products>)Session["DialogDataSource"];
            }
            ProductGrid.DataSource = product;
            ProductGrid.DataBind();
            // Materials have no seed data, so the material grid starts empty until rows are added.
            if (Session["MaterialDataSource"] != null)
                material = (List<Materials>)Session["MaterialDataSource"];
            MaterialGrid.DataSource = material;
            MaterialGrid.DataBind();
        }
        #region
        /// <summary>
        /// Session objects must be serializable when session state is stored out of process, so
        /// both row types carry this attribute.
        /// </summary>
        [Serializable]
        public class Products
        {
            int _productCode;
            string _productName;
            string _type;
            
            /// <summary>
            /// Used by the object initializers in the edit methods to start an empty row before its
            /// fields are filled from grid data.
            /// </summary>
            public Products()
            { }
            public Products(int Productcode, string Productname, string Type)
            {
                this.Productcode = Productcode;
                this.Productname = Productname;
                this.Type = Type;
            }
            public int Productcode
            {
                get { return _productCode; }
                set { _productCode = value; }
            }
            public string Productname
            {
                get { return _productName; }
                set { _productName = value; }
            }
            
            public string Type
            {
                get { return _type; }
                set { _type = value; }
            }
            
        }
        #endregion

         #region   
        [Serializable]
        public class Materials
        {
            int _materialCode;
            string _materialName;
            int _productCode;
            string _productName;
            public Materials()
            { }
            public Materials(int Materialcode, string Materialname, int Productcode, string Productname)
            {
                this.Materialcode = Materialcode;
                this.Materialname = Materialname;               
                this.Productcode = Productcode;
                this.Productname = Productname;
            }
            public int Materialcode
            {
                get { return _materialCode; }
                set { _materialCode = value; }
            }
            public string Materialname
            {
                get { return _materialName; }
                set { _materialName = value; }
            }
            public int Productcode
            {
                get { return _productCode; }
                set { _productCode = value; }
            }
            public string Productname
            {
                get { return _productName; }
                set { _productName = value; }
            }
           
        }

        #endregion
        #region CRUD OPERATIONS

        /// <summary>
        /// This method is used to perform the server side insert, update and delete operation
        /// </summary>
        /// <param name="sender">sender value</param>
        /// <param name="e">GridEventArgs e value</param>     
        protected void EditEvents_ServerEditRow(object sender, GridEventArgs e)
        {
            // All three product handlers forward the same way; EditAction decides what to do from
            // the event type alone.
            EditAction(e.EventType, e.Arguments["data"]);
        }

        /// <summary>
        /// This method is used to perform the server side insert
        /// </summary>
        /// <param name="sender">sender value</param>
        /// <param name="e">GridEventArgs e value</param>
        protected void EditEvents_ServerAddRow(object sender, GridEventArgs e)
        {
            EditAction(e.EventType, e.Arguments["data"]);
        }

        /// <summary>
        /// This method is used to perform the server side delete
        /// </summary>
        /// <param name="sender">sender value</param>
        /// <param name="e">GridEventArgs e value</param>
        protected void EditEvents_ServerDeleteRow(object sender, GridEventArgs e)
        {
            EditAction(e.EventType, e.Arguments["data"]);
        }

        /// <summary>
        /// This method is used to find the action type and call it
        /// </summary>
        /// <param name="eventType">Edit action type</param>
        /// <param name="record">Edited record</param>
        protected void EditAction(string eventType, object record)
        { 
            // This is the same list instance bound in Page_Load, so the changes below modify the
            // session data directly.
            List<Products> Results = Session["DialogDataSource"] as List<Products>;
            // The grid row arrives as field names mapped to values, for example Productcode to
            // 10001 and Productname to "ALFKI".
            Dictionary<string, object> dict = record as Dictionary<string, object>;
            Products productRecord;
            // Event types other than endEdit, endAdd or endDelete change nothing, but the grid is
            // still rebound.
            if (eventType == "endEdit")
            {
                // Placeholder only; the Productcode lookup below swaps in the stored row, so a
                // field reaches the stored row only when it comes after Productcode in the
                // dictionary.
                productRecord = new Products { };
                foreach (KeyValuePair<string, object> keyval in dict)
                {
                    if (keyval.Key == "Productcode")
                    {
                        // Example: data {Productcode: 10002, Productname: "X"} finds the ANATR row
                        // and then renames it to X; the code stays 10002 because the row was
                        // matched by that value.
                        productRecord = Results.Where(p => p.Productcode == (int)keyval.Value).FirstOrDefault();
                        productRecord.Productcode = Convert.ToInt32(keyval.Value);
                    }
                    else if (keyval.Key == "Productname")
                        productRecord.Productname = Convert.ToString(keyval.Value);
                    else if (keyval.Key == "Type")
                        productRecord.Type = Convert.ToString(keyval.Value);
                }
            }
            else if (eventType == "endAdd")
            {
                Products newProduct = new Products { };
                foreach (KeyValuePair<string, object> keyval in dict)
                {
                    if (keyval.Key == "Productcode")
                        newProduct.Productcode = Convert.ToInt32(keyval.Value);
                    else if (keyval.Key == "Productname")
                        newProduct.Productname = Convert.ToString(keyval.Value);
                    else if (keyval.Key == "Type")
                        newProduct.Type = Convert.ToString(keyval.Value);
                }
                // Inserted at index 0 so the new row shows first; codes are not checked for
                // uniqueness, so later lookups by code hit the newest row with that code.
                Results.Insert(0, newProduct);
            }
            else if (eventType == "endDelete")
            {
                foreach (KeyValuePair<string, object> keyval in dict)
                {
                    if (keyval.Key == "Productcode")
                    {
                        // If no row has the code, FirstOrDefault yields null and List.Remove of
                        // null leaves the list unchanged.
                        productRecord = Results.Where(p => p.Productcode == (int)keyval.Value).FirstOrDefault();
                        Results.Remove(productRecord);
                    }
                }
            }
            // Writes the list back and rebinds so the grid shows the change in this response.
            Session["DialogDataSource"] = Results;
            ProductGrid.DataSource = Results;
            ProductGrid.DataBind();
        }
       
        #endregion
        #region Material

        protected void EditMaterial_ServerEditRow(object sender, GridEventArgs e)
        {
            // Same pattern as the product handlers, applied to the material list through
            // EditActionMaterial.
            EditActionMaterial(e.EventType, e.Arguments["data"]);
        }

        /// <summary>
        /// This method is used to perform the server side insert
        /// </summary>
        /// <param name="sender">sender value</param>
        /// <param name="e">GridEventArgs e value</param>
        protected void EditMaterial_ServerAddRow(object sender, GridEventArgs e)
        {
            EditActionMaterial(e.EventType, e.Arguments["data"]);
        }

        /// <summary>
        /// This method is used to perform the server side delete
        /// </summary>
        /// <param name="sender">sender value</param>
        /// <param name="e">GridEventArgs e value</param>
        protected void EditMaterial_ServerDeleteRow(object sender, GridEventArgs e)
        {
            EditActionMaterial(e.EventType, e.Arguments["data"]);
        }

        /// <summary>
        /// This method is used to find the action type and call it
        /// </summary>
        /// <param name="eventType">Edit action type</param>
        /// <param name="record">Edited record</param>
        protected void EditActionMaterial(string eventType, object record)
        {
            // Same session instance as the one bound in Page_Load; on the first visit an empty
            // list is stored there, so adds work from the start.
            List<Materials> Results = Session["MaterialDataSource"] as List<Materials>;
            Dictionary<string, object> dict = record as Dictionary<string, object>;
            Materials materialRecord;
            if (eventType == "endEdit")
            {
                // As with products, a field reaches the stored material only when it comes after
                // Materialcode in the dictionary.
                materialRecord = new Materials { };
                foreach (KeyValuePair<string, object> keyval in dict)
                {
                    if (keyval.Key == "Materialcode")
                    {
                        materialRecord = Results.Where(p => p.Materialcode == (int)keyval.Value).FirstOrDefault();
                        materialRecord.Materialcode = Convert.ToInt32(keyval.Value);
                    }
                    else if (keyval.Key == "Materialname")
                        materialRecord.Materialname = Convert.ToString(keyval.Value);
                    else if (keyval.Key == "Productcode")
                        materialRecord.Productcode = Convert.ToInt32(keyval.Value);
                   
                }
            }
            else if (eventType == "endAdd")
            {
                Materials newMaterial = new Materials { };
                foreach (KeyValuePair<string, object> keyval in dict)
                {
                    if (keyval.Key == "Materialcode")
                        newMaterial.Materialcode = Convert.ToInt32(keyval.Value);
                    else if (keyval.Key == "Materialname")
                        newMaterial.Materialname = Convert.ToString(keyval.Value);
                    else if (keyval.Key == "Productcode")
                        newMaterial.Productcode = Convert.ToInt32(keyval.Value);
                    else if (keyval.Key == "Productname")
                        newMaterial.Productname = Convert.ToString(keyval.Value);
                }
                // New materials go to the top; the Productcode set here is the value ButtonQueries
                // later matches against.
                Results.Insert(0, newMaterial);
            }
            else if (eventType == "endDelete")
            {
                foreach (KeyValuePair<string, object> keyval in dict)
                {
                    if (keyval.Key == "Materialcode")
                    {
                        // Removes only the first material with this code.
                        materialRecord = Results.Where(p => p.Materialcode == (int)keyval.Value).FirstOrDefault();
                        Results.Remove(materialRecord);
                    }
                }
            }
            Session["MaterialDataSource"] = Results;
            MaterialGrid.DataSource = Results;
            MaterialGrid.DataBind();
        }
       
         /// <summary>
         /// EnableSession is needed for a static page method to reach HttpContext.Current.Session;
         /// without it the session would be null.
         /// </summary>
         [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public static List<Materials> ButtonQueries(string currentTarget, List<object> selectedRecord, int selectedIndex)
        {
            List<Materials> selectedMaterials =new List<Materials>();
            List<Materials> materials = HttpContext.Current.Session["MaterialDataSource"] as List<Materials>;
            // Each selected record is expected as a dictionary holding Productcode. Example:
            // selecting products 10001 and 10002 returns all materials of 10001 followed by those
            // of 10002, and selecting one product twice returns its materials twice.
            foreach (Dictionary<string, object> record in selectedRecord)
                selectedMaterials.AddRange(materials.Where(m => m.Productcode == Convert.ToInt32(record["Productcode"])));

            // Returned as JSON, as the ScriptMethod attribute sets; an empty selection gives an
            // empty list.
            return selectedMaterials;
        }
        #endregion
    }
}
