/*
 * Lists the worksheets of a chosen Excel workbook and protects or unprotects the checked ones with
 * one password. A file picked in the select dialog is opened through the shared ExcelHelper, and
 * its sheets fill dtSheets, which is the grid's source. Protect then applies the password sheet by
 * sheet and saves. The workbook stays open from loading until it is saved or the form closes.
 */
using ExcelService;
using SoEasy.UI.Controls;
using SoEasy.UI.Controls.Grid;
using SoEasy.UI.Controls.LinkSoEasy;
using SoEasyTools.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace ProtectSheet
{
	public class FrmProtectSheet : SoEasyForm
	{
		private SheetDataTable dtSheets = new SheetDataTable();

		private ExcelHelper excel = new ExcelHelper();

		private IContainer components;

		private Grid gridSheet;

		private SoEasy.UI.Controls.CheckBox checkAll;

		private ButtonImage buttonImage1;

		private ButtonImage buttonImage2;

		private SoEasy.UI.Controls.Label label1;

		private BackgroundWorker async;

		private SelectDialog selectDialog1;

		private SoEasy.UI.Controls.Label label2;

		private DataGridViewCheckBoxColumn colChecked;

		private DataGridViewTextBoxColumn colIsProtect;

		private DataGridViewTextBoxColumn colSheetName;

		private LinkSoeasy linkSoeasy1;

		public FrmProtectSheet()
		{
			this.InitializeComponent();
			Utils.SetForm(this);
			base.FormClosing += new FormClosingEventHandler(this.FrmProtectSheet_FormClosing);
			// Without this the grid would add a column for every table field; the designer columns
			// bind by DataPropertyName instead.
			this.gridSheet.AutoGenerateColumns = false;
			this.gridSheet.DataSource = this.dtSheets;
			this.selectDialog1.ReadOnly = true;
			this.selectDialog1.OnSelectDialogOk += new SelectDialog.SelectDialogOkHandler(this.selectDialog1_OnSelectDialogOk);
		}

		public void SetButton()
		{
			DynamicSet.SetButton(this, new ButtonImage[]
			{
				this.buttonImage1
			}, new ButtonImage[]
			{
				this.buttonImage2
			}, null);
		}

		private void selectDialog1_OnSelectDialogOk(object sender, string url)
		{
			this.OpenFile(url);
		}

		private void OpenFile(string url)
		{
			if (url != null)
			{
				Application.DoEvents();
				LoadingTip loadingTip = MsgBox.ShowLoadingTip();
				try
				{
					// The previous workbook is closed and its rows cleared before opening, so
					// sheets from two files never mix.
					this.excel.Close();
					this.dtSheets.Clear();
					this.excel.Open(url, false);
					Dictionary<string, bool> protectSheets = this.excel.GetProtectSheets();
					foreach (string sheetName in protectSheets.Keys)
					{
						this.dtSheets.AddRow(true, sheetName, protectSheets[sheetName]);
					}
					this.checkAll.Checked = true;
				}
				catch (Exception ex)
				{
					MsgBox.Alert("加载Excel文件失败！" + ex.Message);
				}
				// The catch swallows load errors, so the loading tip is closed on both paths.
				loadingTip.Close();
			}
		}

		private void checkAll_CheckedChanged(object sender, EventArgs e)
		{
			Utils.CheckAll(this.dtSheets, "Checked", this.checkAll);
		}

		public void Protect(bool locked)
		{
			DataTable checkTable = Utils.GetCheckTable(this.dtSheets, "Checked");
			// With nothing checked the user is alerted and no password is asked for.
			if (checkTable.Rows.Count <= 0)
			{
				MsgBox.Alert("请至少选择一个工作表进行操作！");
				return;
			}
			FrmInputPwd frmInputPwd = new FrmInputPwd(locked);
			frmInputPwd.ShowDialog();
			string pwd = frmInputPwd.Pwd;
			bool isSelect = frmInputPwd.IsSelect;
			// A dialog shown modally is not disposed when it closes.
			frmInputPwd.Dispose();
			string operation = locked ? "保护" : "取消保护";
			// Pwd is null when the dialog closed without a valid OK, which cancels the whole
			// operation.
			if (pwd != null)
			{
				StringBuilder errors = new StringBuilder();
				foreach (DataRow row in checkTable.Rows)
				{
					try
					{
						// Protect and UnProtect take no sheet name, so each acts on the sheet
						// fetched just before.
						this.excel.GetSheet(row["SheetName"].ToString());
						if (locked)
						{
							this.excel.Protect(pwd, isSelect);
						}
						else
						{
							this.excel.UnProtect(pwd);
						}
					}
					catch (Exception ex)
					{
						// A failing sheet is recorded and the loop goes on, so one alert lists
						// every failure.
						errors.AppendLine(operation + "工作表：" + row["SheetName"].ToString() + "失败！" + ex.Message);
					}
				}
				// Any failure returns before Save, so nothing is written and the workbook and list
				// stay loaded.
				if (errors.Length > 0)
				{
					MsgBox.Alert(errors.ToString());
					return;
				}
				// After saving, the workbook is closed and the list and path are cleared, so the
				// next run starts from a new file choice.
				this.excel.Save();
				this.excel.Close();
				this.dtSheets.Clear();
				this.selectDialog1.Text = "";
				MsgBox.Alert("批量" + operation + "工作表成功！");
			}
		}

		private void buttonImage1_Click(object sender, EventArgs e)
		{
			this.Protect(true);
		}

		private void buttonImage2_Click(object sender, EventArgs e)
		{
			this.Protect(false);
		}

		private void label5_Click(object sender, EventArgs e)
		{
			Utils.OpenWebSite();
		}

		private void FrmProtectSheet_Shown(object sender, EventArgs e)
		{
			if (!Utils.CheckDate())
			{
				base.Close();
			}
		}

		private void async_DoWork(object sender, DoWorkEventArgs e)
		{
		}

		private void async_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			this.gridSheet.DataSource = this.dtSheets;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmProtectSheet));
			this.gridSheet = new Grid();
			this.colChecked = new DataGridViewCheckBoxColumn();
			this.colIsProtect = new DataGridViewTextBoxColumn();
			this.colSheetName = new DataGridViewTextBoxColumn();
			this.checkAll = new SoEasy.UI.Controls.CheckBox();
			this.buttonImage1 = new ButtonImage();
			this.buttonImage2 = new ButtonImage();
			this.label1 = new SoEasy.UI.Controls.Label();
			this.async = new BackgroundWorker();
			this.selectDialog1 = new SelectDialog();
			this.label2 = new SoEasy.UI.Controls.Label();
			this.linkSoeasy1 = new LinkSoeasy();
			this.gridSheet.BeginInit();
			this.buttonImage1.BeginInit();
			this.buttonImage2.BeginInit();
			base.SuspendLayout();
			this.gridSheet.AllowUserToAddRows = false;
			this.gridSheet.AllowUserToDeleteRows = false;
			this.gridSheet.AllowUserToResizeRows = false;
			this.gridSheet.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.gridSheet.BackgroundColor = Color.White;
			this.gridSheet.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.gridSheet.Columns.AddRange(new DataGridViewColumn[]
			{
				this.colChecked,
				this.colIsProtect,
				this.colSheetName
			});
			this.gridSheet.GridColor = Color.FromArgb(237, 237, 237);
			this.gridSheet.Location = new Point(13, 103);
			this.gridSheet.Name = "gridSheet";
			this.gridSheet.RowHeadersVisible = false;
			this.gridSheet.RowTemplate.Height = 23;
			this.gridSheet.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.gridSheet.Size = new Size(478, 196);
			this.gridSheet.TabIndex = 1;
			this.colChecked.DataPropertyName = "Checked";
			this.colChecked.Frozen = true;
			this.colChecked.HeaderText = "选择";
			this.colChecked.Name = "colChecked";
			this.colChecked.Width = 40;
			this.colIsProtect.DataPropertyName = "IsProtect";
			this.colIsProtect.HeaderText = "是否受保护";
			this.colIsProtect.Name = "colIsProtect";
			this.colIsProtect.ReadOnly = true;
			this.colSheetName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.colSheetName.DataPropertyName = "SheetName";
			this.colSheetName.HeaderText = "工作表";
			this.colSheetName.Name = "colSheetName";
			this.colSheetName.ReadOnly = true;
			this.checkAll.AutoSize = true;
			this.checkAll.BackColor = Color.FromArgb(255, 255, 255);
			this.checkAll.ForeColor = Color.FromArgb(127, 127, 127);
			this.checkAll.Location = new Point(13, 309);
			this.checkAll.Name = "checkAll";
			this.checkAll.Size = new Size(48, 16);
			this.checkAll.TabIndex = 4;
			this.checkAll.Text = "全选";
			this.checkAll.UseVisualStyleBackColor = false;
			this.checkAll.CheckedChanged += new EventHandler(this.checkAll_CheckedChanged);
			this.buttonImage1.DownImage = (Image)resources.GetObject("buttonImage1.DownImage");
			this.buttonImage1.EnterImage = (Image)resources.GetObject("buttonImage1.EnterImage");
			this.buttonImage1.Location = new Point(314, 323);
			this.buttonImage1.Name = "buttonImage1";
			this.buttonImage1.NormalImage = (Image)resources.GetObject("buttonImage1.NormalImage");
			this.buttonImage1.Size = new Size(68, 30);
			this.buttonImage1.SizeMode = PictureBoxSizeMode.StretchImage;
			this.buttonImage1.TabIndex = 6;
			this.buttonImage1.TabStop = false;
			this.buttonImage1.Text = "开始保护";
			this.buttonImage1.Click += new EventHandler(this.buttonImage1_Click);
			this.buttonImage2.DownImage = (Image)resources.GetObject("buttonImage2.DownImage");
			this.buttonImage2.EnterImage = (Image)resources.GetObject("buttonImage2.EnterImage");
			this.buttonImage2.Location = new Point(398, 323);
			this.buttonImage2.Name = "buttonImage2";
			this.buttonImage2.NormalImage = (Image)resources.GetObject("buttonImage2.NormalImage");
			this.buttonImage2.Size = new Size(68, 30);
			this.buttonImage2.SizeMode = PictureBoxSizeMode.StretchImage;
			this.buttonImage2.TabIndex = 7;
			this.buttonImage2.TabStop = false;
			this.buttonImage2.Text = "取消保护";
			this.buttonImage2.Click += new EventHandler(this.buttonImage2_Click);
			this.label1.AutoSize = true;
			this.label1.BackColor = Color.FromArgb(255, 255, 255);
			this.label1.Font = new Font("宋体", 9f);
			this.label1.ForeColor = Color.FromArgb(127, 127, 127);
			this.label1.Location = new Point(11, 41);
			this.label1.Name = "label1";
			this.label1.Size = new Size(485, 12);
			this.label1.TabIndex = 9;
			this.label1.Text = "温馨提示：使用小工具之前请先安装完整版 Microsoft Office 2003,2007,2010任一版本。";
			this.async.DoWork += new DoWorkEventHandler(this.async_DoWork);
			this.async.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.async_RunWorkerCompleted);
			this.selectDialog1.BackColor = Color.FromArgb(249, 253, 255);
			this.selectDialog1.FileExtension = "Excel文件(*.xls,*.xlsx)|*.xls;*.xlsx";
			this.selectDialog1.Location = new Point(101, 67);
			this.selectDialog1.MaximumSize = new Size(0, 35);
			this.selectDialog1.MinimumSize = new Size(395, 35);
			this.selectDialog1.Name = "selectDialog1";
			this.selectDialog1.ReadOnly = true;
			this.selectDialog1.Size = new Size(395, 35);
			this.selectDialog1.TabIndex = 10;
			this.selectDialog1.Title = null;
			this.selectDialog1.Type = DialogType.FileDialog;
			this.label2.AutoSize = true;
			this.label2.BackColor = Color.FromArgb(255, 255, 255);
			this.label2.Font = new Font("宋体", 9f);
			this.label2.ForeColor = Color.FromArgb(127, 127, 127);
			this.label2.Location = new Point(15, 78);
			this.label2.Name = "label2";
			this.label2.Size = new Size(83, 12);
			this.label2.TabIndex = 11;
			this.label2.Text = "选择Excel文件";
			this.linkSoeasy1.Location = new Point(199, 369);
			this.linkSoeasy1.Name = "linkSoeasy1";
			this.linkSoeasy1.Size = new Size(297, 17);
			this.linkSoeasy1.TabIndex = 12;
			base.AutoScaleDimensions = new SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CaptionFont = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
			base.ClientSize = new Size(502, 386);
			base.Controls.Add(this.linkSoeasy1);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.selectDialog1);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.buttonImage2);
			base.Controls.Add(this.buttonImage1);
			base.Controls.Add(this.checkAll);
			base.Controls.Add(this.gridSheet);
			base.Icon = (Icon)resources.GetObject("$this.Icon");
			base.MaximizeBox = false;
			base.Name = "FrmProtectSheet";
			this.Text = "批量保护工作表-SoEasy办公效率平台";
			base.Shown += new EventHandler(this.FrmProtectSheet_Shown);
			this.gridSheet.EndInit();
			this.buttonImage1.EndInit();
			this.buttonImage2.EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private void FrmProtectSheet_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Releases the workbook that has been held open since OpenFile when the window closes.
			this.excel.Close();
		}
	}
}
