/*
 * Caller-filled name box and fixed line-style list, read back after OK; Enter means OK, Esc means
 * Cancel.
 */
using System;
using System.Windows.Forms;

namespace RDRA20
{
	/// <summary>
	/// コネクタの名前と線のスタイルを編集する
	/// </summary>
	class ConnectorEditDialog : Form
	{
		private Button buttonOK;
		private Button buttonCancel;
		private Label label1;
		private Label label2;
		public TextBox textName;
		public ComboBox comboLineType;

		public ConnectorEditDialog()
		{
			InitializeComponent();
		}

		void InitializeComponent()
		{
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.textName = new System.Windows.Forms.TextBox();
			this.comboLineType = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(116, 112);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 4;
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(197, 112);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "キャンセル";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 12);
			this.label1.Name = "label1";
			this.label1.Text = "名前";
			// 
			// textName
			// 
			this.textName.Location = new System.Drawing.Point(14, 27);
			this.textName.Name = "textName";
			this.textName.Size = new System.Drawing.Size(258, 19);
			this.textName.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 58);
			this.label2.Name = "label2";
			this.label2.Text = "線のスタイル";
			// 
			// comboLineType
			// 
			this.comboLineType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboLineType.Items.AddRange(new object[] {
            "直交",
            "直交(角丸)",
            "カスタム",
            "直線",
            "ベジエ"});
			this.comboLineType.Location = new System.Drawing.Point(14, 73);
			this.comboLineType.Name = "comboLineType";
			this.comboLineType.Size = new System.Drawing.Size(258, 20);
			this.comboLineType.TabIndex = 3;
			// 
			// ConnectorEditDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(284, 147);
			this.Controls.Add(this.comboLineType);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConnectorEditDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
