/*
 * Each test gets a fresh form and temporary folder, builds workbooks with NPOI and calls the
 * form's private handlers through reflection. Answer's timer deals with the modal windows those
 * handlers open: it notes alert texts and fills in the password dialog. The assertions then read
 * the form's private sheet table, or reopen the saved files. Parallel runs are turned off for the
 * assembly, so no two tests share Application.OpenForms or the timer's view of the open modal
 * windows.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using SoEasy.UI.Controls;
using SoEasyTools.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using CheckBox = System.Windows.Forms.CheckBox;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProtectSheet.Tests
{
	/// <summary>
	/// The expiry check closes the shown window, so these drive the form unshown, through its own
	/// controls and handlers, on workbooks made here.
	/// </summary>
	public class JobTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test has its own folder and form;
		/// Dispose deletes the folder with all it holds.
		/// </summary>
		private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

		private readonly FrmProtectSheet form = new FrmProtectSheet();

		private readonly List<string> alerts = new List<string>();

		private int passwordDialogs;

		public void Dispose()
		{
			this.form.Dispose();
			Directory.Delete(this.folder, true);
		}

		/// <summary>
		/// Looks up a private instance field on the object's runtime type; a wrong name makes
		/// GetField return null, and GetValue then throws NullReferenceException.
		/// </summary>
		private static object Field(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		private static void Call(object target, string name, params object[] args)
		{
			target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
		}

		/// <summary>
		/// Runs the step while a timer answers the modal windows it opens: each alert is noted and
		/// closed; the password dialog is filled in and its OK pressed once, then closed.
		/// </summary>
		private void Answer(Action step, string pwd = null, string rePwd = null, bool allowCopy = false)
		{
			HashSet<Form> answered = new HashSet<Form>();
			using (Timer timer = new Timer { Interval = 50 })
			{
				timer.Tick += delegate
				{
					// The timer ticks on the UI thread through the modal window's own message
					// loop, and the last modal form in OpenForms is taken as the one now on top.
					Form modal = Application.OpenForms.Cast<Form>().LastOrDefault((Form f) => f.Modal);
					// HashSet.Add is false for a dialog already answered, so a password dialog
					// still open on a later tick falls to the else branch and is closed.
					if (modal is FrmInputPwd && answered.Add(modal))
					{
						this.passwordDialogs++;
						((Control)Field(modal, "txtPwd")).Text = pwd;
						((Control)Field(modal, "txtRePwd")).Text = rePwd;
						((CheckBox)Field(modal, "checkSelect")).Checked = allowCopy;
						// Posting the click lets this tick return first, so the alerts that OK
						// opens are met by later ticks instead of inside this handler.
						modal.BeginInvoke(new Action(() => Call(modal, "btnOk_Click", modal, EventArgs.Empty)));
					}
					else if (modal != null)
					{
						// Only MsgBox.Alert windows carry this title; their first control is the
						// message label, because Alert adds the label before the button.
						if (modal.Text == "提示")
						{
							this.alerts.Add(modal.Controls[0].Text);
						}
						modal.Close();
					}
				};
				// The timer has to run before step, since step blocks in ShowDialog; leaving the
				// using block stops it, so later windows are left alone.
				timer.Start();
				step();
			}
		}

		/// <summary>
		/// Sheets A, B and C, with B protected under "old".
		/// </summary>
		private string MakeWorkbook(IWorkbook workbook, string name)
		{
			// Each sheet's A1 holds its own name, giving every sheet a row for NPOI to write.
			foreach (string sheet in new string[] { "A", "B", "C" })
			{
				workbook.CreateSheet(sheet).CreateRow(0).CreateCell(0).SetCellValue(sheet);
			}
			workbook.GetSheet("B").ProtectSheet("old");
			string path = Path.Combine(this.folder, name);
			using (FileStream stream = File.Create(path))
			{
				workbook.Write(stream);
			}
			return path;
		}

		/// <summary>
		/// The whole workbook is read into memory and the file is released before the asserts run.
		/// </summary>
		private static IWorkbook Reopen(string path)
		{
			using (FileStream stream = File.OpenRead(path))
			{
				return WorkbookFactory.Create(stream);
			}
		}

		private DataTable Sheets
		{
			get
			{
				return (DataTable)Field(this.form, "dtSheets");
			}
		}

		private void Choose(string path)
		{
			// This acts as if the browse dialog returned path; no file dialog opens.
			this.Answer(() => Call(this.form, "selectDialog1_OnSelectDialogOk", Field(this.form, "selectDialog1"), path));
		}

		private void Click(string button, string pwd = null, string rePwd = null, bool allowCopy = false)
		{
			// OnClick is protected, so it is reached through reflection; it raises Click as a
			// mouse click would.
			this.Answer(() => Call(Field(this.form, button), "OnClick", EventArgs.Empty), pwd, rePwd, allowCopy);
		}

		[Fact]
		public void StartOpensTheWindowUntilTheExpiryCheckClosesIt()
		{
			FrmProtectSheet started = new FrmProtectSheet();
			// Run blocks until the window closes; the expiry alert is the only window answered,
			// yet the form still ends up disposed.
			this.Answer(() => ApplicationStart.Run(started));
			Assert.Equal(new string[] { "本工具已过期，无法继续使用！" }, this.alerts);
			Assert.True(started.IsDisposed);
		}

		[Fact]
		public void ChoosingAWorkbookListsEverySheetTicked()
		{
			this.Choose(this.MakeWorkbook(new XSSFWorkbook(), "book.xlsx"));
			Assert.Equal(new string[] { "A True 未保护", "B True 已保护", "C True 未保护" }, this.Sheets.Rows.Cast<DataRow>().Select((DataRow row) => string.Join(" ", row["SheetName"], row["Checked"], row["IsProtect"])));
			Assert.True(((CheckBox)Field(this.form, "checkAll")).Checked);
			string notWorkbook = Path.Combine(this.folder, "not.xlsx");
			File.WriteAllText(notWorkbook, "not a workbook");
			this.Choose(notWorkbook);
			// The second load fails, and the rows of the first load must not remain.
			Assert.StartsWith("加载Excel文件失败！", Assert.Single(this.alerts));
			Assert.Empty(this.Sheets.Rows);
		}

		[Fact]
		public void SelectAllUnticksAndTicksEveryRow()
		{
			this.Choose(this.MakeWorkbook(new XSSFWorkbook(), "book.xlsx"));
			CheckBox checkAll = (CheckBox)Field(this.form, "checkAll");
			checkAll.Checked = false;
			Assert.All(this.Sheets.Rows.Cast<DataRow>(), (DataRow row) => Assert.False((bool)row["Checked"]));
			checkAll.Checked = true;
			Assert.All(this.Sheets.Rows.Cast<DataRow>(), (DataRow row) => Assert.True((bool)row["Checked"]));
		}

		[Fact]
		public void ProtectSavesTheTickedSheetsUnderThePassword()
		{
			string path = this.MakeWorkbook(new XSSFWorkbook(), "book.xlsx");
			this.Choose(path);
			// Row 2 is sheet C, so C must stay unprotected in the saved file.
			this.Sheets.Rows[2]["Checked"] = false;
			this.Click("buttonImage1", "new", "new");
			Assert.Equal(new string[] { "批量保护工作表成功！" }, this.alerts);
			Assert.Empty(this.Sheets.Rows);
			Assert.Equal("", ((Control)Field(this.form, "selectDialog1")).Text);
			IWorkbook saved = Reopen(path);
			Assert.True(((XSSFSheet)saved.GetSheet("A")).ValidateSheetPassword("new"));
			Assert.True(((XSSFSheet)saved.GetSheet("B")).ValidateSheetPassword("new"));
			Assert.False(saved.GetSheet("C").Protect);
		}

		[Fact]
		public void ProtectWithNothingTickedAsksForNoPassword()
		{
			this.Click("buttonImage1");
			Assert.Equal(new string[] { "请至少选择一个工作表进行操作！" }, this.alerts);
			Assert.Equal(0, this.passwordDialogs);
		}

		[Fact]
		public void UnprotectSavesOnlyWithTheRightPassword()
		{
			string path = this.MakeWorkbook(new HSSFWorkbook(), "book.xls");
			byte[] before = File.ReadAllBytes(path);
			this.Choose(path);
			// UnProtect returns early for A and C, which are unprotected, so only B can fail; with
			// the bad password the file bytes and the three rows must stay unchanged.
			this.Click("buttonImage2", "wrong");
			Assert.Equal(new string[] { "取消保护工作表：B失败！密码错误！" + Environment.NewLine }, this.alerts);
			Assert.Equal(before, File.ReadAllBytes(path));
			Assert.Equal(3, this.Sheets.Rows.Count);
			this.Click("buttonImage2", "old");
			Assert.Equal("批量取消保护工作表成功！", this.alerts.Last());
			Assert.False(Reopen(path).GetSheet("B").Protect);
		}

		[Fact]
		public void SetButtonGivesEachGroupItsLook()
		{
			this.form.SetButton();
			ButtonImage button = (ButtonImage)Field(this.form, "buttonImage1");
			Bitmap protect = (Bitmap)button.NormalImage;
			Bitmap unprotect = (Bitmap)((ButtonImage)Field(this.form, "buttonImage2")).NormalImage;
			Assert.Equal(button.Size, protect.Size);
			// The corner pixel shows the fill colour, so the two buttons must be in groups of
			// different colour.
			Assert.NotEqual(protect.GetPixel(0, 0), unprotect.GetPixel(0, 0));
		}

		[Theory]
		[InlineData(true, "", "", "请输入密码！")]
		[InlineData(true, "p", "", "请输入确认密码！")]
		[InlineData(true, "p", "q", "确认密码不一致！")]
		[InlineData(false, " p ", "", null)]
		public void PasswordDialogChecksWhatItIsGiven(bool locked, string pwd, string rePwd, string alert)
		{
			FrmInputPwd dialog = new FrmInputPwd(locked);
			((Control)Field(dialog, "txtPwd")).Text = pwd;
			((Control)Field(dialog, "txtRePwd")).Text = rePwd;
			// In the last case the unlocked dialog needs no confirmation, and the padded " p " is
			// expected back as "p".
			this.Answer(() => Call(dialog, "btnOk_Click", dialog, EventArgs.Empty));
			Assert.Equal((alert == null) ? new string[0] : new string[] { alert }, this.alerts);
			Assert.Equal((alert == null) ? "p" : null, dialog.Pwd);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void AllowCopyReachesTheSavedWorkbook(bool allowCopy)
		{
			string path = this.MakeWorkbook(new XSSFWorkbook(), "book.xlsx");
			this.Choose(path);
			this.Click("buttonImage1", "p", "p", allowCopy);
			// With allowCopy false, Protect calls LockSelectLockedCells(true), so the saved .xlsx
			// must report locked cells as not selectable.
			Assert.Equal(!allowCopy, ((XSSFSheet)Reopen(path).GetSheet("A")).IsSelectLockedCellsLocked);
		}
	}
}
