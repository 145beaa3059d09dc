// Stand-in for the SoEasyTools.Common library, which can't be had: the tools' shared start, window
// frame, table, validation and button helpers, with only the members that ProtectSheet calls.
using SoEasy.UI.Controls;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace SoEasyTools.Common
{
	public static class ApplicationStart
	{
		public static void Run(Form form)
		{
			Application.Run(form);
		}
	}

	public static class Utils
	{
		/// <summary>
		/// The tools' common window frame: centred on screen, fixed border, white background.
		/// </summary>
		public static void SetForm(Form form)
		{
			form.StartPosition = FormStartPosition.CenterScreen;
			form.FormBorderStyle = FormBorderStyle.FixedSingle;
			form.BackColor = Color.White;
		}

		public static void CheckAll(DataTable table, string column, System.Windows.Forms.CheckBox checkBox)
		{
			foreach (DataRow row in table.Rows)
			{
				row[column] = checkBox.Checked;
			}
		}

		/// <summary>
		/// A table of the rows whose column is true.
		/// </summary>
		public static DataTable GetCheckTable(DataTable table, string column)
		{
			DataTable checkTable = table.Clone();
			foreach (DataRow row in table.Rows)
			{
				if (true.Equals(row[column]))
				{
					checkTable.ImportRow(row);
				}
			}
			return checkTable;
		}

		public static void OpenWebSite()
		{
			Process.Start(ConfigurationManager.AppSettings["WebSite"]);
		}

		/// <summary>
		/// The tool's expiry check. This stand-in cannot confirm the period of use, so it always
		/// refuses: it tells the user and returns false.
		/// </summary>
		public static bool CheckDate()
		{
			MsgBox.Alert("本工具已过期，无法继续使用！");
			return false;
		}
	}

	public class Validate
	{
		private List<string> messages = new List<string>();

		/// <summary>
		/// Records a value that must not be empty, with the message shown when it is.
		/// </summary>
		public void AddRequired(string value, string message)
		{
			if (string.IsNullOrEmpty(value))
			{
				this.messages.Add(message);
			}
		}

		public bool IsValid()
		{
			if (this.messages.Count > 0)
			{
				MsgBox.Alert(this.messages[0]);
				return false;
			}
			return true;
		}
	}

	public static class DynamicSet
	{
		private static readonly Color[] GroupColors = new Color[]
		{
			Color.FromArgb(38, 132, 222),
			Color.FromArgb(140, 140, 140),
			Color.FromArgb(46, 170, 90)
		};

		/// <summary>
		/// Gives each group of buttons one look: normal, hover and pressed images drawn at each
		/// button's size in the group's colour. A null group is skipped.
		/// </summary>
		public static void SetButton(Form form, ButtonImage[] first, ButtonImage[] second, ButtonImage[] third)
		{
			ButtonImage[][] groups = new ButtonImage[][]
			{
				first,
				second,
				third
			};
			for (int i = 0; i < groups.Length; i++)
			{
				if (groups[i] == null)
				{
					continue;
				}
				foreach (ButtonImage button in groups[i])
				{
					button.NormalImage = DynamicSet.Fill(button.Size, DynamicSet.GroupColors[i]);
					button.EnterImage = DynamicSet.Fill(button.Size, ControlPaint.Light(DynamicSet.GroupColors[i]));
					button.DownImage = DynamicSet.Fill(button.Size, ControlPaint.Dark(DynamicSet.GroupColors[i]));
					button.ForeColor = Color.White;
				}
			}
		}

		private static Image Fill(Size size, Color color)
		{
			Bitmap bitmap = new Bitmap(size.Width, size.Height);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				graphics.Clear(color);
			}
			return bitmap;
		}
	}
}
