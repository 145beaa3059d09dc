/*
 * A three-column table behind the sheet grid: a Checked flag, the sheet name and the protection
 * status.
 */
using System.Data;

namespace ProtectSheet
{
	public class SheetDataTable : DataTable
	{
		public SheetDataTable()
		{
			base.Columns.AddRange(new DataColumn[]
			{
				new DataColumn("Checked", typeof(bool)),
				new DataColumn("SheetName", typeof(string)),
				new DataColumn("IsProtect", typeof(string))
			});
		}

		public void AddRow(bool isChecked, string sheetName, bool isProtect)
		{
			DataRow dataRow = base.NewRow();
			dataRow["Checked"] = isChecked;
			dataRow["SheetName"] = sheetName;
			// The status is stored as display text, so the read-only grid column shows it
			// directly.
			dataRow["IsProtect"] = (isProtect ? "已保护" : "未保护");
			base.Rows.Add(dataRow);
		}
	}
}
