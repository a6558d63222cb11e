/*
 * Renders a growing list of chosen values as numbered select lists: one select and a Delete button
 * for each chosen value, then a final select with an Add button. Nothing is kept in view state. On
 * each request OnInit rebuilds the selection from the posted form, and Render then writes it back
 * out. Each select is named from ClientID, "Value" and a 1-based number, so the numbers Render
 * writes are the keys read on the next postback. DropDownListItems supplies the same options to
 * every select.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Code.Controls {

    public class MultipleSelectionDropDownList : Control {

        /// <summary>
        /// The options written into every select, both for existing items and for the add list.
        /// </summary>
        protected ListItemCollection _dropDownListItems;
        /// <summary>
        /// The chosen values as posted strings, in the order their form keys were read; Render
        /// casts each one back to string.
        /// </summary>
        protected IList _selectedItems;
        protected string _label;

        public MultipleSelectionDropDownList() {
            _selectedItems = new ArrayList();
            _dropDownListItems = new ListItemCollection();
            LabelText = string.Empty;
        }

        public string LabelText {
            get { return _label; }
            set { _label = value; }
        }

        /// <summary>
        /// Returns the live list, so callers can add to or remove from the selection through it,
        /// but every item must be a string for Render to work.
        /// </summary>
        public IList SelectedItems {
            get { return _selectedItems; }
        }

        public ListItemCollection DropDownListItems {
            get { return _dropDownListItems; }
        }

        private void GetItemsFromFormCollection() {
            //the last list is the add list, whose value counts only when Add was pressed
            int listCount = 0;
            foreach(string key in Page.Request.Form.AllKeys)
                if(key.StartsWith(this.ClientID + "Value") == true)
                    listCount++;

            foreach(string key in Page.Request.Form.AllKeys) {
                // Render numbers the add list one past the existing items, so it always has the
                // highest number. For example, with two chosen items a postback carries Value1,
                // Value2 and Value3, listCount is 3, and Value3 is used only when the AddButton
                // key was posted.
                if(key.StartsWith(this.ClientID + "Value") == true && (key != this.ClientID + "Value" + listCount || Page.Request.Form[this.ClientID + "AddButton"] != null)) {
                    // Blank selections and values already collected are skipped, so each value
                    // appears at most once.
                    if(!_selectedItems.Contains(Page.Request.Form[key]) && Page.Request.Form[key] != string.Empty) {
                        _selectedItems.Add(Page.Request.Form[key]);
                    }
                }
            }
        }

        #region Render

        /// <summary>
        /// A hidden control writes no markup at all, so its values are absent from the next post.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) {
            if(!Visible)
                return;

            writer.WriteLine();
            writer.WriteBeginTag("div");
            writer.WriteAttribute("id", ClientID);
            writer.WriteAttribute("class", "multipleSelectionDropDownList");
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteLine();
            writer.Indent++;
            // Numbers start at 1 to match the keys that GetItemsFromFormCollection reads.
            for(int x = 0; x < _selectedItems.Count; x++) {
                WriteExistingItemDiv(writer, (string)_selectedItems[x], (x + 1));
            }
            WriteAddItemDiv(writer);
            writer.Indent--;
            writer.WriteLine();
            writer.WriteEndTag("div");
        }

        private void WriteExistingItemDiv(HtmlTextWriter writer, string item, int itemNumber) {
            writer.WriteFullBeginTag("div");
            writer.WriteLine();
            writer.Indent++;
            WriteLabelAndDropDownList(writer, item, itemNumber);
            writer.WriteLine();
            writer.WriteBeginTag("input");
            // The button name ends in the item number, which OnInit strips off to find the
            // matching Value field.
            writer.WriteAttribute("id", this.ClientID + "Delete" + itemNumber);
            writer.WriteAttribute("name", this.ClientID + "Delete" + itemNumber);
            writer.WriteAttribute("class", "delete button");
            writer.WriteAttribute("type", "submit");
            writer.WriteAttribute("title", "Delete " + LabelText.Replace(":", "") + " #" + itemNumber);
            writer.WriteAttribute("value", "Delete");
            writer.Write(" />");
            writer.WriteLine();
            writer.Indent--;
            writer.WriteEndTag("div");
        }

        private void WriteLabelAndDropDownList(HtmlTextWriter writer, string item, int itemNumber) {
            writer.WriteBeginTag("label");
            writer.WriteAttribute("for", this.ClientID + "Value" + itemNumber);
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.Write(LabelText.Replace(":", "") + " #" + itemNumber + ": ");
            writer.WriteEndTag("label");
            writer.WriteLine();
            writer.WriteBeginTag("select");
            writer.WriteAttribute("id", this.ClientID + "Value" + itemNumber);
            writer.WriteAttribute("name", this.ClientID + "Value" + itemNumber);
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteLine();
            writer.Indent++;
            foreach(ListItem ddlItem in DropDownListItems) {
                writer.WriteBeginTag("option");
                writer.WriteAttribute("value", Page.Server.HtmlEncode(ddlItem.Value));
                // The add list passes an empty string, so only an option whose value is empty is
                // preselected there.
                if(item == ddlItem.Value) {
                    writer.WriteAttribute("selected", "selected");
                }
                writer.Write(HtmlTextWriter.TagRightChar);
                writer.Write(Page.Server.HtmlEncode(ddlItem.Text));
                writer.WriteEndTag("option");                
                writer.WriteLine();     
            }
            writer.Indent--;
            writer.WriteEndTag("select");
        }

        private void WriteAddItemDiv(HtmlTextWriter writer) {
            writer.WriteLine();
            writer.WriteBeginTag("div");
            writer.WriteAttribute("id", this.ClientID + "AddDiv");
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.WriteLine();
            writer.Indent++;
            // This number is one past the existing count, which lets the reading side treat it as
            // the add list.
            int itemNumber = _selectedItems.Count + 1;                
            WriteLabelAndDropDownList(writer, string.Empty, itemNumber);
            writer.WriteLine();
            writer.WriteBeginTag("input");
            writer.WriteAttribute("id", this.ClientID + "AddButton");
            writer.WriteAttribute("name", this.ClientID + "AddButton");
            writer.WriteAttribute("type", "submit");
            writer.WriteAttribute("class", "add button");
            writer.WriteAttribute("value", "Add");
            writer.WriteAttribute("title", "Add " + LabelText.Replace(":", "").Trim());
            writer.Write(" />");
            writer.WriteLine();
            writer.Indent--;
            writer.WriteEndTag("div");
        }
        #endregion

        #region OnInit
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            // This has to run before the delete handling, because that removal looks up a value in
            // the rebuilt list.
            GetItemsFromFormCollection();

            foreach(string key in Page.Request.Form.AllKeys) {
                if(key.StartsWith(this.ClientID + "Delete") == true) {
                    // For a posted key of ClientID + "Delete2", the suffix "2" picks the value
                    // posted under ClientID + "Value2", and that value is removed from the list by
                    // equality. The break stops after the first Delete key found.
                    _selectedItems.Remove(Page.Request.Form[this.ClientID + "Value" + key.Replace(this.ClientID + "Delete", string.Empty)]);
                    break;
                }
            }
        }
        #endregion
    }
}
