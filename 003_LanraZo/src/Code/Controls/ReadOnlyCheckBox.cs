using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Code.Controls {
    /// <summary>
    /// A custom checkbox that makes it so no value is ever in view state 
    /// because it should come from Request.Form[UniqueID] as per the 
    /// emerging design pattern for LanraZo
    /// </summary>
    public class ReadOnlyCheckBox : CheckBox {

        private bool _readOnly;
        
        public ReadOnlyCheckBox() {
            EnableViewState = false;
            AccessKey = string.Empty;
            Checked = false;
            ReadOnly = false;
            CssClass = string.Empty;
            ToolTip = string.Empty;
        }

        /// <summary>
        /// Whether or not the checkbox is read-only.  
        /// </summary>
        public bool ReadOnly {
            get { return _readOnly; }
            set { _readOnly = value; }
        }

        protected override void Render(HtmlTextWriter writer) {
            writer.WriteBeginTag("input");
			writer.WriteAttribute("id", this.ClientID);
            writer.WriteAttribute("name", this.UniqueID);
			writer.WriteAttribute("type", "checkbox");

            //css class of checkbox depends on whether or not it is ReadOnly
            string cssClass = string.Empty;
            if(ReadOnly)
                cssClass = "readonly";
            if(CssClass.Length > 0)
                cssClass = cssClass.Length == 0 ? CssClass : cssClass + " " + CssClass;    
            if(cssClass.Length > 0)
			    writer.WriteAttribute("class", cssClass);
			if(ReadOnly) {
				writer.WriteAttribute("readonly", "readonly");
				writer.WriteAttribute("onclick", "return false;");     //browsers let the user toggle a readonly checkbox
			}
			if(Checked)
				writer.WriteAttribute("checked", "checked");
			if(this.AccessKey != string.Empty)
				writer.WriteAttribute("accesskey", this.AccessKey );
			if(ToolTip != string.Empty)
				writer.WriteAttribute("title", ToolTip);
			writer.Write(" />");
        }
    }
}
