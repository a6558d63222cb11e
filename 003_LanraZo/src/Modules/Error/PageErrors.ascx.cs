/*
 * Lists the page's failing validators in a repeater and keeps the control hidden unless FillErrors
 * finds at least one.
 */
namespace LanraZo.Modules.Error {
    using System.Collections;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class PageErrors : UserControl {
        protected Repeater PageErrorsRepeater;

        public PageErrors() {
            // Hidden until FillErrors runs and finds errors.
            Visible = false;
        }

        public void FillErrors() {
            IList errors = new ArrayList();
            // Validators report IsValid as true until validation has run, so this method must be
            // called after Page.Validate or a validating postback.
            foreach (BaseValidator baseValidator in Page.Validators)
                if (!baseValidator.IsValid)
                    errors.Add(baseValidator);
            
            // Only show the error list when there are errors...
            if (errors.Count != 0) {
                PageErrorsRepeater.DataSource = errors;
                PageErrorsRepeater.DataBind();
            }

            // With no errors the repeater is not bound and the whole control stays hidden.
            Visible = !(errors.Count == 0);
        }
    }
}
