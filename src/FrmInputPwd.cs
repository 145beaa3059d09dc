/*
 * A modal password prompt: in lock mode it asks for the password twice plus an allow-copy choice,
 * and otherwise only once. Pwd stays null until OK passes validation, so callers read null as
 * cancelled.
 */
using SoEasy.UI.Controls;
using SoEasyTools.Common;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ProtectSheet
{
	public class FrmInputPwd : SoEasyForm
	{
		public string Pwd;

		public bool IsSelect;

		private bool isLock;

		private IContainer components;

		private SoEasy.UI.Controls.Label label1;

		private InputBox txtPwd;

		private InputBox txtRePwd;

		private SoEasy.UI.Controls.Label label2;

		private ButtonImage btnOk;

		private System.Windows.Forms.Panel panel1;

		private SoEasy.UI.Controls.CheckBox checkSelect;

		private SoEasy.UI.Controls.Label label3;

		public FrmInputPwd(bool locked)
		{
			this.InitializeComponent();
			Utils.SetForm(this);
			this.isLock = locked;
		}

		private void FrmInputPwd_Load(object sender, EventArgs e)
		{
			// Unlock mode hides the panel with the confirm field and checkbox and shrinks the
			// window to remove the empty space.
			if (!this.isLock)
			{
				this.panel1.Visible = false;
				base.Size = new Size(308, 156);
			}
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// Both entries are trimmed, so surrounding spaces never become part of the password.
			string pwd = this.txtPwd.Text.Trim();
			string rePwd = this.txtRePwd.Text.Trim();
			Validate validate = new Validate();
			validate.AddRequired(pwd, "请输入密码！");
			if (this.isLock)
			{
				validate.AddRequired(rePwd, "请输入确认密码！");
			}
			if (validate.IsValid())
			{
				// A mismatch matters only when locking; in unlock mode the confirm field is hidden
				// and its text ignored.
				if (pwd != rePwd && this.isLock)
				{
					MsgBox.Alert("确认密码不一致！");
					return;
				}
				this.Pwd = pwd;
				this.IsSelect = this.checkSelect.Checked;
				base.Close();
			}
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmInputPwd));
			this.label1 = new SoEasy.UI.Controls.Label();
			this.txtPwd = new InputBox();
			this.txtRePwd = new InputBox();
			this.label2 = new SoEasy.UI.Controls.Label();
			this.btnOk = new ButtonImage();
			this.panel1 = new System.Windows.Forms.Panel();
			this.checkSelect = new SoEasy.UI.Controls.CheckBox();
			this.label3 = new SoEasy.UI.Controls.Label();
			this.btnOk.BeginInit();
			this.panel1.SuspendLayout();
			base.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.BackColor = Color.FromArgb(255, 255, 255);
			this.label1.Font = new Font("宋体", 9f);
			this.label1.ForeColor = Color.FromArgb(127, 127, 127);
			this.label1.Location = new Point(43, 49);
			this.label1.Name = "label1";
			this.label1.Size = new Size(41, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "密码：";
			this.txtPwd.ForeColor = Color.FromArgb(127, 127, 127);
			this.txtPwd.Location = new Point(82, 44);
			this.txtPwd.Name = "txtPwd";
			this.txtPwd.PasswordChar = '*';
			this.txtPwd.Size = new Size(188, 21);
			this.txtPwd.TabIndex = 1;
			this.txtRePwd.ForeColor = Color.FromArgb(127, 127, 127);
			this.txtRePwd.Location = new Point(70, 11);
			this.txtRePwd.Name = "txtRePwd";
			this.txtRePwd.PasswordChar = '*';
			this.txtRePwd.Size = new Size(188, 21);
			this.txtRePwd.TabIndex = 3;
			this.label2.AutoSize = true;
			this.label2.BackColor = Color.FromArgb(255, 255, 255);
			this.label2.Font = new Font("宋体", 9f);
			this.label2.ForeColor = Color.FromArgb(127, 127, 127);
			this.label2.Location = new Point(7, 16);
			this.label2.Name = "label2";
			this.label2.Size = new Size(65, 12);
			this.label2.TabIndex = 2;
			this.label2.Text = "确认密码：";
			this.btnOk.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.btnOk.DownImage = (Image)resources.GetObject("btnOk.DownImage");
			this.btnOk.EnterImage = (Image)resources.GetObject("btnOk.EnterImage");
			this.btnOk.Location = new Point(213, 181);
			this.btnOk.Name = "btnOk";
			this.btnOk.NormalImage = (Image)resources.GetObject("btnOk.NormalImage");
			this.btnOk.Size = new Size(68, 30);
			this.btnOk.SizeMode = PictureBoxSizeMode.StretchImage;
			this.btnOk.TabIndex = 4;
			this.btnOk.TabStop = false;
			this.btnOk.Text = "确定";
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			this.panel1.Controls.Add(this.checkSelect);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.txtRePwd);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Location = new Point(12, 78);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(272, 72);
			this.panel1.TabIndex = 5;
			this.checkSelect.AutoSize = true;
			this.checkSelect.ForeColor = Color.FromArgb(127, 127, 127);
			this.checkSelect.Location = new Point(71, 55);
			this.checkSelect.Name = "checkSelect";
			this.checkSelect.Size = new Size(15, 14);
			this.checkSelect.TabIndex = 5;
			this.checkSelect.UseVisualStyleBackColor = true;
			this.label3.AutoSize = true;
			this.label3.BackColor = Color.FromArgb(255, 255, 255);
			this.label3.Font = new Font("宋体", 9f);
			this.label3.ForeColor = Color.FromArgb(127, 127, 127);
			this.label3.Location = new Point(90, 56);
			this.label3.Name = "label3";
			this.label3.Size = new Size(77, 12);
			this.label3.TabIndex = 4;
			this.label3.Text = "是否允许复制";
			base.AutoScaleDimensions = new SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(308, 234);
			base.Controls.Add(this.panel1);
			base.Controls.Add(this.btnOk);
			base.Controls.Add(this.txtPwd);
			base.Controls.Add(this.label1);
			base.Name = "FrmInputPwd";
			this.Text = "请输入密码";
			base.Load += new EventHandler(this.FrmInputPwd_Load);
			this.btnOk.EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
