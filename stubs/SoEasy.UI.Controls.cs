// Stand-in for the SoEasy.UI.Controls library, which can't be had: small working controls built
// on the plain Windows Forms ones, with only the members that ProtectSheet calls.
using SoEasyTools.Common;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace SoEasy.UI.Controls
{
	public class SoEasyForm : Form
	{
		public Font CaptionFont { get; set; }
	}

	public class Label : System.Windows.Forms.Label
	{
	}

	public class CheckBox : System.Windows.Forms.CheckBox
	{
	}

	public class InputBox : TextBox
	{
	}

	/// <summary>
	/// A picture button: NormalImage, EnterImage while the mouse is over it, DownImage while pressed,
	/// with its Text drawn centred on the image.
	/// </summary>
	public class ButtonImage : PictureBox
	{
		private Image normalImage;

		public Image NormalImage
		{
			get
			{
				return this.normalImage;
			}
			set
			{
				this.normalImage = value;
				base.Image = value;
			}
		}

		public Image EnterImage { get; set; }

		public Image DownImage { get; set; }

		public void BeginInit()
		{
			((ISupportInitialize)this).BeginInit();
		}

		public void EndInit()
		{
			((ISupportInitialize)this).EndInit();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.Image = this.EnterImage ?? this.NormalImage;
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.Image = this.NormalImage;
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.Image = this.DownImage ?? this.NormalImage;
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.Image = this.EnterImage ?? this.NormalImage;
			base.OnMouseUp(e);
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			TextRenderer.DrawText(pe.Graphics, this.Text, this.Font, base.ClientRectangle, this.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
		}
	}

	public enum DialogType
	{
		FileDialog
	}

	/// <summary>
	/// A box showing the chosen path and a browse button. Choosing a file shows its path and raises
	/// OnSelectDialogOk with it; closing the dialog without a file raises it with null.
	/// </summary>
	public class SelectDialog : UserControl
	{
		public delegate void SelectDialogOkHandler(object sender, string url);

		private TextBox txtPath = new TextBox();

		private Button btnBrowse = new Button();

		public event SelectDialogOkHandler OnSelectDialogOk;

		public string FileExtension { get; set; }

		public string Title { get; set; }

		public DialogType Type { get; set; }

		public bool ReadOnly
		{
			get
			{
				return this.txtPath.ReadOnly;
			}
			set
			{
				this.txtPath.ReadOnly = value;
			}
		}

		public override string Text
		{
			get
			{
				return this.txtPath.Text;
			}
			set
			{
				this.txtPath.Text = value;
			}
		}

		public SelectDialog()
		{
			this.txtPath.Dock = DockStyle.Fill;
			this.btnBrowse.Dock = DockStyle.Right;
			this.btnBrowse.Text = "浏览...";
			this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
			base.Controls.Add(this.txtPath);
			base.Controls.Add(this.btnBrowse);
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog openFileDialog = new OpenFileDialog())
			{
				openFileDialog.Filter = this.FileExtension;
				openFileDialog.Title = this.Title;
				string url = (openFileDialog.ShowDialog() == DialogResult.OK) ? openFileDialog.FileName : null;
				if (url != null)
				{
					this.Text = url;
				}
				this.OnSelectDialogOk?.Invoke(this, url);
			}
		}
	}

	/// <summary>
	/// The small borderless window shown while a file loads; Close() removes it.
	/// </summary>
	public class LoadingTip : Form
	{
		public LoadingTip()
		{
			base.FormBorderStyle = FormBorderStyle.None;
			base.StartPosition = FormStartPosition.CenterScreen;
			base.ShowInTaskbar = false;
			base.TopMost = true;
			base.Size = new Size(180, 40);
			base.Controls.Add(new System.Windows.Forms.Label
			{
				Dock = DockStyle.Fill,
				TextAlign = ContentAlignment.MiddleCenter,
				Text = "正在加载，请稍候..."
			});
		}
	}

	public static class MsgBox
	{
		/// <summary>
		/// Shows the message in a modal window titled 提示 and waits for 确定.
		/// </summary>
		public static void Alert(string message)
		{
			using (SoEasyForm form = new SoEasyForm())
			{
				Utils.SetForm(form);
				form.Text = "提示";
				System.Windows.Forms.Label label = new System.Windows.Forms.Label
				{
					AutoSize = true,
					MaximumSize = new Size(360, 0),
					Location = new Point(20, 20),
					Text = message
				};
				Size size = label.PreferredSize;
				form.ClientSize = new Size(Math.Max(size.Width, 200) + 40, size.Height + 80);
				Button button = new Button
				{
					DialogResult = DialogResult.OK,
					Location = new Point(form.ClientSize.Width - 95, form.ClientSize.Height - 40),
					Text = "确定"
				};
				form.Controls.Add(label);
				form.Controls.Add(button);
				form.AcceptButton = button;
				form.ShowDialog();
			}
		}

		public static LoadingTip ShowLoadingTip()
		{
			LoadingTip loadingTip = new LoadingTip();
			loadingTip.Show();
			loadingTip.Refresh();
			return loadingTip;
		}
	}
}

namespace SoEasy.UI.Controls.Grid
{
	/// <summary>
	/// The tools' data grid. A tick in a check box cell goes into the bound row at once, so it counts
	/// even when the next click lands on a button that takes no focus.
	/// </summary>
	public class Grid : DataGridView
	{
		public void BeginInit()
		{
			((ISupportInitialize)this).BeginInit();
		}

		public void EndInit()
		{
			((ISupportInitialize)this).EndInit();
		}

		protected override void OnCellMouseUp(DataGridViewCellMouseEventArgs e)
		{
			base.OnCellMouseUp(e);
			if (base.IsCurrentCellInEditMode && base.CurrentCell is DataGridViewCheckBoxCell)
			{
				base.EndEdit();
				(base.CurrentRow.DataBoundItem as IEditableObject)?.EndEdit();
			}
		}
	}
}

namespace SoEasy.UI.Controls.LinkSoEasy
{
	/// <summary>
	/// The link at the foot of the main window: shows the setting WebSite and opens it when clicked.
	/// </summary>
	public class LinkSoeasy : LinkLabel
	{
		public LinkSoeasy()
		{
			base.TextAlign = ContentAlignment.MiddleRight;
			this.Text = ConfigurationManager.AppSettings["WebSite"];
		}

		protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
		{
			base.OnLinkClicked(e);
			Utils.OpenWebSite();
		}
	}
}
