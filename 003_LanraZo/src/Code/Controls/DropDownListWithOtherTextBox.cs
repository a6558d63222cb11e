using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LanraZo.Code.Controls {

    /// <summary>
    /// This custom control extends the ReadOnlyDropDownList control.  Like its base class, this 
    /// control has two render types: read-only and editable.   When in editable mode, this control displays
    /// a dropdownlist and when the "OptionThatShowsOtherTextBox" is selected in the dropdownlist, a
    /// textbox is shown with accompanying form fields specified text <see cref="TextBoxLabelText"/>.
    /// </summary>
    public class DropDownListWithOtherTextBox : ReadOnlyDropDownList {

        private string _labelText;
        private string _textBoxLabelText;
        private int _textBoxMaxLength = 0;
        private string _textBoxCSSClass;
        private string _optionThatShowsOtherTextBox;
        private string _otherTextBoxText;

        public DropDownListWithOtherTextBox() {
            TextBoxLabelText = string.Empty;
            TextBoxMaxLength = 0;
            TextBoxCSSClass = string.Empty;
            OptionThatShowsOtherTextBox = string.Empty;
            _otherTextBoxText = string.Empty;
        }

        /// <summary>
        /// Gets or sets the text that appears in the label of the textbox when the control is in editable mode and a textbox is being displayed
        /// </summary>
        public string TextBoxLabelText {
            get { return _textBoxLabelText; }
            set { _textBoxLabelText = value; }
        }

        /// <summary>
        /// Gets or sets the maximum length of the textbox when the control is in editable mode and a textbox is being displayed
        /// </summary>
        public int TextBoxMaxLength {
            get { return _textBoxMaxLength; }
            set { _textBoxMaxLength = value; }
        }

        /// <summary>
        /// Gets or sets the CSS class of the textbox when the control is in editable mode and a textbox is being displayed
        /// </summary>
        public string TextBoxCSSClass {
            get { return _textBoxCSSClass; }
            set { _textBoxCSSClass = value; }
        }

        /// <summary>
        /// Gets or sets the value of the option that when selected displayes a textbox for the user to specify a value
        /// </summary>
        public string OptionThatShowsOtherTextBox {
            get { return _optionThatShowsOtherTextBox; }
            set { _optionThatShowsOtherTextBox = value; }
        }

        /// <value>The text value that is to be displayed in the control</value>
        public string Text {
            get {
                if(SelectedItem.Value == OptionThatShowsOtherTextBox)
                    return _otherTextBoxText;
                else
                    return SelectedItem.Value;
            }
            set {
                string actualValue = Convert.ToString(value);
                if(actualValue == string.Empty)
                    return;
                ListItem item = Items.FindByValue(actualValue);
                if(item != null) {
                    SelectedIndex = Items.IndexOf(item);
                    _otherTextBoxText = string.Empty;
                } else {
                    item = Items.FindByValue(OptionThatShowsOtherTextBox);
                    if(item == null)
                        throw new ApplicationException("Unable to find a list item with a value matching the OptionThatShowsOtherTextBox which is currently set to " + OptionThatShowsOtherTextBox);
                    SelectedIndex = Items.IndexOf(item);
                    _otherTextBoxText = actualValue;
                }
            }
        }

        /// <summary>
        /// The text that is displayed beside this dropdown list control when it is 
        /// rendered in editable mode.
        /// </summary>
        public string LabelText {
            get { return _labelText; }
            set { _labelText = value; }
        }

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);

            //if the page isn't a postback, we don't try to read values in the form posted back
            if(!Page.IsPostBack)
                return;

            string controlValue = Page.Request.Form[UniqueID];
            string otherFormValue = Page.Request.Form[UniqueID + "OtherTextBox"];

            if(controlValue == OptionThatShowsOtherTextBox &&
               otherFormValue != null &&
               otherFormValue.Trim() != string.Empty)
                Text = otherFormValue;
            else
                Text = controlValue;
        }

        /// <summary>
        /// In read-only mode the other text is posted under the list's own name and OnInit has
        /// selected the "other" option for it; the list keeps that selection.
        /// </summary>
        protected override bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection) {
            if(Items.FindByValue(Convert.ToString(postCollection[postDataKey])) == null)
                return false;
            return base.LoadPostData(postDataKey, postCollection);
        }

        protected override void Render(HtmlTextWriter writer) {
            if(ReadOnly) {
                writer.WriteBeginTag("div");
                writer.WriteAttribute("class", "textbox");
                writer.Write(HtmlTextWriter.TagRightChar);
                writer.WriteBeginTag("label");
                writer.WriteAttribute("for", ClientID);
                writer.Write(HtmlTextWriter.TagRightChar);
                writer.Write(LabelText);
                writer.WriteEndTag("label");
                WriteReadOnlyTextBoxAndHiddenFormField(writer);
                writer.WriteEndTag("div");
            } else {
                writer.WriteLine(string.Empty);
                writer.WriteBeginTag("div");
                writer.Indent++;
                writer.WriteAttribute("class", "dropDownListWithOtherTextBox");
                writer.Write(HtmlTextWriter.TagRightChar);
                writer.WriteBeginTag("div");
                writer.WriteAttribute("class", "select");
                writer.Write(HtmlTextWriter.TagRightChar);
                writer.WriteBeginTag("label");
                writer.WriteAttribute("for", ClientID);
                writer.Write(HtmlTextWriter.TagRightChar);
                writer.Write(LabelText);
                writer.WriteEndTag("label");
                base.Render(writer);
                writer.WriteEndTag("div");
                writer.WriteBeginTag("div");
                writer.WriteAttribute("class", "text");
                writer.Write(HtmlTextWriter.TagRightChar);
                WriteOtherTextBoxHiddenFormFieldAndLabel(writer);
                writer.WriteEndTag("div");
                writer.WriteEndTag("div");
            }
            writer.WriteLine(string.Empty);
            if(!ReadOnly)
                writer.Indent--;
        }

        protected void WriteReadOnlyTextBoxAndHiddenFormField(HtmlTextWriter writer) {
            string readOnlyDisplayValue = _otherTextBoxText.Trim() != string.Empty || SelectedItem == null ? _otherTextBoxText.Trim() : SelectedItem.Text;
            string hiddenFormFieldController = _otherTextBoxText.Trim() != string.Empty || SelectedItem == null ? _otherTextBoxText.Trim() : SelectedItem.Value;

            //input tag
            writer.WriteBeginTag("input");
            //input id attribute
            writer.WriteAttribute("id", this.ClientID);
            //input name attribute
            if(_otherTextBoxText.Trim() != string.Empty)
                writer.WriteAttribute("name", this.UniqueID);
            //input class attribute
            writer.WriteAttribute("class", CssClass != string.Empty ? CssClass + " text readonly" : "text readonly");
            //type attribute
            writer.WriteAttribute("type", "text");
            //readonly attribute
            writer.WriteAttribute("readonly", "readonly");
            //value attribute
            if(SelectedItem != null)
                writer.WriteAttribute("value", this.Page.Server.HtmlEncode(readOnlyDisplayValue));
            //accesskey attribute
            if(this.AccessKey != string.Empty)
                writer.WriteAttribute("accesskey", this.AccessKey );
            //close input tag
            writer.Write(" />");
            writer.WriteLine();

            if(_otherTextBoxText.Trim() == string.Empty) {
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
                    writer.WriteAttribute("value", this.Page.Server.HtmlEncode(hiddenFormFieldController));
                //close input tag
                writer.Write(" />");
            }
        }

        protected void WriteOtherTextBoxHiddenFormFieldAndLabel(HtmlTextWriter writer) {
            //label tag
            writer.WriteBeginTag("label");
            //label for attribute
            writer.WriteAttribute("for", this.ClientID + "OtherTextBox");
            //close label tag
            writer.Write(HtmlTextWriter.TagRightChar);
            writer.Write(TextBoxLabelText);
            writer.WriteEndTag("label");
            writer.WriteLine();

            //input tag
            writer.WriteBeginTag("input");
            //input id attribute
            writer.WriteAttribute("id", this.ClientID + "OtherTextBox");
            //input name attribute
            writer.WriteAttribute("name", this.UniqueID + "OtherTextBox");
            //type attribute
            writer.WriteAttribute("type", "text");
            //input class attribute
            writer.WriteAttribute("class", "text" + (TextBoxCSSClass == string.Empty ? string.Empty : " " + TextBoxCSSClass));
            //value attribute
            if(_otherTextBoxText.Trim() != string.Empty)
                writer.WriteAttribute("value", this.Page.Server.HtmlEncode(_otherTextBoxText.Trim()));
            //maxlength attribute
            if(TextBoxMaxLength != 0)
                writer.WriteAttribute("maxlength", TextBoxMaxLength.ToString());
            //close input tag
            writer.Write(" />");

            //input tag
            writer.WriteBeginTag("input");
            //input id attribute
            writer.WriteAttribute("id", this.ClientID + "OptionThatShowsOtherTextBox");
            //input name attribute
            writer.WriteAttribute("name", this.UniqueID + "OptionThatShowsOtherTextBox");
            //type attribute
            writer.WriteAttribute("type", "hidden");
            //value attribute
            writer.WriteAttribute("value", this.Page.Server.HtmlEncode(_optionThatShowsOtherTextBox));
            //close input tag
            writer.Write(" />");
        }

    }

}
