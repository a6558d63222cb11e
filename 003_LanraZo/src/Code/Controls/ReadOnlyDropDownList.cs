using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Code.Controls {
    /// <summary>
    /// This custom control has two render types: read-only and editable.  When in editable 
    /// mode, this class behaves exactly like the ASP.NET built-in DropDownList control.  When 
    /// in read-only mode, the control is rendered as a text input whose value is the SelectedItem's 
    /// text property
    /// </summary>
    public class ReadOnlyDropDownList : DropDownList {

        private bool _readOnly;

        public ReadOnlyDropDownList() {
            ReadOnly = false;
        }

        /// <summary>
        /// A bool value that indicates whether or not the drop down list is rendered in 
        /// read-only or editable mode
        /// </summary>
        public bool ReadOnly {
            get { return _readOnly; }
            set { _readOnly = value; }
        }


        /// <summary>
        /// This method displays markup to the caller.  It is overridden in this class to cause 
        /// markup to be rendered in a manner consistent with the read-only spec.  When in read-only
        /// mode, there are two rendered pieces of markup: 1) A text input with its readonly attribute 
        /// set to readonly and 2) A hidden field that contains the SelectedItem's Value property.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) {
            if(!ReadOnly)
                base.Render(writer);
            else {
                //input tag
                writer.WriteBeginTag("input");
                //input id attribute
                writer.WriteAttribute("id", this.ClientID);
                //input class attribute
                writer.WriteAttribute("class", CssClass != string.Empty ? CssClass + " text readonly" : "text readonly");
                //type attribute
                writer.WriteAttribute("type", "text");
                //readonly attribute
                writer.WriteAttribute("readonly", "readonly");
                //value attribute
                if(SelectedItem != null)
                    writer.WriteAttribute("value", this.Page.Server.HtmlEncode(SelectedItem.Text));
                //accesskey attribute
                if(this.AccessKey != string.Empty)
                    writer.WriteAttribute("accesskey", this.AccessKey );
                //close input tag
                writer.Write(" />");
                writer.WriteLine();

                //input tag
                writer.WriteBeginTag("input");
                //input id attribute
                writer.WriteAttribute("id", this.ClientID + "HiddenValue");
                //input name attribute
                writer.WriteAttribute("name", this.UniqueID);
                //type attribute
                writer.WriteAttribute("type", "hidden");
                //value attribute
                if(SelectedItem != null)
                    writer.WriteAttribute("value", this.Page.Server.HtmlEncode(SelectedItem.Value));
                //close input tag
                writer.Write(" />");
            }
        }

    }

}
