/*
 * Shows the add-in name from resources and the executing assembly's version; a single OK button
 * answers both Enter and Esc.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace RDRA20
{
	/// <summary>
	/// アドインの名前とバージョンを表示する
	/// </summary>
	class AboutDialog : Form
	{
		private Label labelName;
		private Label labelVersion;
		private Button buttonOK;

		public AboutDialog()
		{
			InitializeComponent();
			labelName.Text = Properties.Resources.ADDIN_NAME + " アドイン";
			labelVersion.Text = "バージョン " + Assembly.GetExecutingAssembly().GetName().Version;
		}

		void InitializeComponent()
		{
			this.labelName = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.AutoSize = true;
			this.labelName.Location = new System.Drawing.Point(12, 12);
			this.labelName.Name = "labelName";
			// 
			// labelVersion
			// 
			this.labelVersion.AutoSize = true;
			this.labelVersion.Location = new System.Drawing.Point(12, 36);
			this.labelVersion.Name = "labelVersion";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(137, 66);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "OK";
			// 
			// AboutDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(224, 101);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.labelName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "このアドインについて";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
