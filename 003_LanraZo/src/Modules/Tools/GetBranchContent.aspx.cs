/*
 * Renders the content of the current item's branch. A single call to the GetContentForBranch
 * stored procedure, scoped by site, item, lineage and whether the user may see inactive items,
 * feeds the repeater, which wraps each item's content with GetContentForItem. The item's title is
 * then appended to the page title.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace LanraZo.Modules.Tools
{
	public class GetBranchContent : LanraZoBaseUserControl
	{
		protected System.Web.UI.WebControls.Repeater BranchContentRepeater;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			SqlDataReader dataReader = null;
			try
			{
				SqlCommand command = this.DatabaseConnection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "dbo.GetContentForBranch";
				command.Parameters.Clear();
				command.Parameters.Add("@SiteID",               SqlDbType.Int).Value = this.LanraZoPage.SiteID;
				command.Parameters.Add("@ItemID",               SqlDbType.Int).Value = this.LanraZoItem.ItemID;
				command.Parameters.Add("@Lineage",              SqlDbType.VarChar, 255).Value = this.LanraZoItem.Lineage;
				command.Parameters.Add("@ViewInactiveItems",    SqlDbType.Bit).Value = this.LanraZoUser.CanViewInactiveItems;

				if (this.DatabaseConnection.State == ConnectionState.Closed)
				{ this.DatabaseConnection.Open(); }

				// The repeater binds directly to the open reader, so binding has to finish before
				// the reader is closed in finally.
				dataReader = command.ExecuteReader(CommandBehavior.SingleResult);
				this.BranchContentRepeater.DataSource = dataReader;
				this.BranchContentRepeater.DataBind();
			}
			finally
			{
				if (dataReader != null)
				{ dataReader.Close(); }
			}
			
			this.LanraZoPage.PageTitle += this.LanraZoItem.Title;
		}

		protected string GetContentForItem(string title, string content)
		{
			string trimmedContent = content.Trim();
			// Content that is blank after trimming yields no markup at all, so items without
			// content add nothing to the page. A null content value would throw on Trim.
			if (trimmedContent.Length == 0)
            		{ return String.Empty; }

			StringBuilder buffer = new StringBuilder();
			buffer.Append("<div class=\"item\">");
			// The title and content go into the HTML exactly as given, with no encoding.
			buffer.Append("<h1>" + title + "</h1>");
			buffer.Append(trimmedContent);
			buffer.Append("</div>");

			return buffer.ToString();
		}
	}
}
