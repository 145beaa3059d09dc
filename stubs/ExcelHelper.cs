// Stand-in for the ExcelService library, which drove an installed Excel: no Excel runs here, so this
// one does the same work on the workbook file itself through NPOI.
using NPOI.HSSF.Record;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.Crypt;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;

namespace ExcelService
{
	public class ExcelHelper
	{
		/// <summary>
		/// The .xls enhanced protection record (FEATHEADR) and its option flag that allows selecting
		/// unlocked cells only.
		/// </summary>
		private const short FeatHdrSid = 0x0867;

		private const int SelectUnlockedCellsOnly = 0x4000;

		private IWorkbook workbook;

		private ISheet sheet;

		private string fileName;

		private bool readOnly;

		/// <summary>
		/// Loads the workbook into memory and releases the file; a file that is not a workbook throws.
		/// </summary>
		public void Open(string fileName, bool readOnly)
		{
			using (FileStream stream = File.OpenRead(fileName))
			{
				this.workbook = WorkbookFactory.Create(stream);
			}
			this.fileName = fileName;
			this.readOnly = readOnly;
		}

		public Dictionary<string, bool> GetProtectSheets()
		{
			Dictionary<string, bool> protectSheets = new Dictionary<string, bool>();
			for (int i = 0; i < this.workbook.NumberOfSheets; i++)
			{
				ISheet current = this.workbook.GetSheetAt(i);
				protectSheets.Add(current.SheetName, current.Protect);
			}
			return protectSheets;
		}

		/// <summary>
		/// Makes the named sheet the one that Protect and UnProtect act on.
		/// </summary>
		public void GetSheet(string name)
		{
			this.sheet = this.workbook.GetSheet(name) ?? throw new ArgumentException("找不到工作表：" + name);
		}

		/// <summary>
		/// When allowSelect is false, locked cells can no longer be selected, so nothing can be copied.
		/// </summary>
		public void Protect(string password, bool allowSelect)
		{
			this.sheet.ProtectSheet(password);
			XSSFSheet xssfSheet = this.sheet as XSSFSheet;
			if (xssfSheet != null)
			{
				xssfSheet.LockSelectLockedCells(!allowSelect);
				return;
			}
			List<RecordBase> records = ((HSSFSheet)this.sheet).Sheet.Records;
			records.RemoveAll((RecordBase record) => record is Record && ((Record)record).Sid == FeatHdrSid);
			if (!allowSelect)
			{
				// FrtHeader (record type, flags, 8 reserved bytes), isf = ISFPROTECTION, a reserved 1,
				// cbHdrData = 0xFFFFFFFF (flags follow), then the option flags.
				byte[] data = new byte[23];
				BitConverter.GetBytes(FeatHdrSid).CopyTo(data, 0);
				data[12] = 2;
				data[14] = 1;
				BitConverter.GetBytes(-1).CopyTo(data, 15);
				BitConverter.GetBytes(SelectUnlockedCellsOnly).CopyTo(data, 19);
				records.Insert(records.FindLastIndex((RecordBase record) => record is EOFRecord), new UnknownRecord(FeatHdrSid, data));
			}
		}

		/// <summary>
		/// A sheet that is not protected stays as it is; a wrong password throws.
		/// </summary>
		public void UnProtect(string password)
		{
			if (!this.sheet.Protect)
			{
				return;
			}
			XSSFSheet xssfSheet = this.sheet as XSSFSheet;
			bool valid = (xssfSheet != null) ? xssfSheet.ValidateSheetPassword(password) : ((((HSSFSheet)this.sheet).Password & 0xFFFF) == CryptoFunctions.CreateXorVerifier1(password));
			if (!valid)
			{
				throw new UnauthorizedAccessException("密码错误！");
			}
			this.sheet.ProtectSheet(null);
		}

		/// <summary>
		/// Writes the workbook back to the file it was opened from; a read-only one is not saved.
		/// </summary>
		public void Save()
		{
			if (this.readOnly)
			{
				return;
			}
			using (FileStream stream = new FileStream(this.fileName, FileMode.Create, FileAccess.Write))
			{
				this.workbook.Write(stream);
			}
		}

		public void Close()
		{
			this.workbook = null;
			this.sheet = null;
		}
	}
}
