using System;
using System.Diagnostics;

namespace LanraZo.Tests
{
	/// <summary>The site's MariaDB, for a test to set up or look at what the site did.</summary>
	public static class Database
	{
		private static readonly string Socket = (Environment.GetEnvironmentVariable("LANRAZO_RUN") ?? "/tmp/lanrazo") + "/mariadb.sock";

		public static string Query(string sql, string database = "LanraZo")
		{
			ProcessStartInfo info = new ProcessStartInfo("mariadb", "--no-defaults -uroot -N -B --socket=" + Socket + " " + database)
			{
				UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
			};
			Process process = Process.Start(info);
			process.StandardInput.Write(sql);
			process.StandardInput.Close();
			string output = process.StandardOutput.ReadToEnd().Trim();
			process.WaitForExit();
			if (process.ExitCode != 0) throw new InvalidOperationException("mariadb failed: " + sql);
			return output;
		}

		public static void Execute(string sql, string database = "LanraZo")
		{
			Query(sql, database);
		}

		/// <summary>A new content page of site 1 under the parent, for a test of its own.</summary>
		public static int NewItem(string title, int parentID)
		{
			return Convert.ToInt32(Query("INSERT INTO Item (ItemTypeID, Title, Summary, Content) VALUES (1, '" + title + "', '', '<p>" + title + " text</p>');" +
				"INSERT INTO ItemSite (ItemID, SiteID, ParentID, SectionID, Lineage, Depth) SELECT LAST_INSERT_ID(), 1, p.ItemID, p.SectionID, CONCAT(p.Lineage, p.ItemID, ','), p.Depth + 1 " +
				"FROM ItemSite p WHERE p.ItemID = " + parentID + " AND p.SiteID = 1; SELECT MAX(ItemID) FROM Item;"));
		}
	}
}
