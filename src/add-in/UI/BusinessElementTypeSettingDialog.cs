/*
 * Lets the user edit the list of element type definitions held by the ElementTypeStore from
 * StoreProvider. Selecting a list entry copies its name, image name and icon path into the fields.
 * Add validates the fields into a new ElementType and Delete removes the selected key; each then
 * rebuilds the list and clears the fields. StoreProvider.save is called only from the OK handler,
 * which then closes the dialog through AddinContext.addin and says a restart is needed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RDRA20
{
	class ElementTypeSettingsDialog : Form
	{
		private System.ComponentModel.IContainer components;
		private Button buttonOK;
		private Button buttonCancel;
		private ListBox listBoxTypes;
		private Button buttonAdd;
		private Button buttonDelete;
		private Label label1;
		private TextBox textBoxName;
		private Label label2;
		private Label label3;
		private Button buttonReference;
		private ComboBox comboBoxImageFilePath;
		private ComboBox comboBoxImageName;
		/// <summary>
		/// Add and Delete change this store object directly; saving happens only in buttonOK_Click.
		/// </summary>
		private readonly ElementTypeStore businessTypeSettingProvider = StoreProvider.getInstance();

		public ElementTypeSettingsDialog()
		{
			InitializeComponent();
			refreshTypeList();
		}

		private void listBoxTypes_SelectedIndexChanged(object sender, EventArgs _)
		{
			// SelectedIndex is -1 when nothing is selected, which can also happen while
			// refreshTypeList clears the items.
			if(listBoxTypes.SelectedIndex == -1)
			{
				return;
			}

			string key = listBoxTypes.SelectedItem.ToString();

			var row = businessTypeSettingProvider.getDefinitionByKey(key);
			if(row == null)
			{
				return;
			}
			textBoxName.Text = row.name;
			comboBoxImageName.Text = row.imageName;
			comboBoxImageFilePath.Text =  row.imageFilePath;
		}

		private void buttonAdd_Click(object sender, EventArgs _)
		{
			var row = new ElementType();
			row.name = textBoxName.Text;
			row.imageName = comboBoxImageName.Text;
			row.imageFilePath = comboBoxImageFilePath.Text;

			// Per the warning shown, validate rejects missing input and text containing commas or
			// semicolons.
			if(!row.validate())
			{
				MessageBoxHelper.ShowWarning("入力内容が不足しているか、文字列にカンマあるいはセミコロンが含まれています。");
				return;
			}

			businessTypeSettingProvider.addDefinition(row);
			refreshTypeList();
		}

		private void refreshTypeList()
		{
			listBoxTypes.Items.Clear();

			var names = businessTypeSettingProvider.getNames();
			foreach(var n in names)
			{
				listBoxTypes.Items.Add(n);
			}

			// The fields are cleared so the next Add starts from empty inputs.
			textBoxName.Text = "";
			comboBoxImageName.Text = "";
			comboBoxImageFilePath.Text = "";
		}

		private void buttonDelete_Click(object sender, EventArgs _)
		{
			if(listBoxTypes.SelectedIndex == -1)
			{
				return;
			}

			string key = listBoxTypes.SelectedItem.ToString();
			businessTypeSettingProvider.deleteByKey(key);
			refreshTypeList();
		}

		private void buttonOK_Click(object sender, EventArgs _)
		{
			StoreProvider.save(businessTypeSettingProvider);
			AddinContext.addin.terminate(this);

			MessageBoxHelper.ShowInfo("設定の反映には、Enterprise Architectの再起動が必要です。");
		}

		private void buttonReference_Click(object sender, EventArgs _)
		{
			using(var fd = new OpenFileDialog())
			{
				fd.Filter = "Bitmapファイル(*.bmp)|*.bmp";
				fd.RestoreDirectory = true;

				if(fd.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				comboBoxImageFilePath.Text = fd.FileName;
			}
		}

		private void BusinessElementTypeSettingDialog_Load(object sender, EventArgs _)
		{
			// initDialog runs on Load, after InitializeComponent has built every control.
			AddinContext.addin.initDialog(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.listBoxTypes = new System.Windows.Forms.ListBox();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.buttonReference = new System.Windows.Forms.Button();
			this.comboBoxImageFilePath = new System.Windows.Forms.ComboBox();
			this.comboBoxImageName = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(220, 242);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(311, 242);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "キャンセル";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// listBoxTypes
			// 
			this.listBoxTypes.FormattingEnabled = true;
			this.listBoxTypes.ItemHeight = 12;
			this.listBoxTypes.Location = new System.Drawing.Point(12, 12);
			this.listBoxTypes.Name = "listBoxTypes";
			this.listBoxTypes.Size = new System.Drawing.Size(156, 208);
			this.listBoxTypes.TabIndex = 2;
			this.listBoxTypes.SelectedIndexChanged += new System.EventHandler(this.listBoxTypes_SelectedIndexChanged);
			// 
			// buttonAdd
			// 
			this.buttonAdd.Location = new System.Drawing.Point(12, 226);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(75, 23);
			this.buttonAdd.TabIndex = 3;
			this.buttonAdd.Text = "追加";
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonDelete
			// 
			this.buttonDelete.Location = new System.Drawing.Point(93, 226);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(75, 23);
			this.buttonDelete.TabIndex = 4;
			this.buttonDelete.Text = "削除";
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(189, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(29, 12);
			this.label1.TabIndex = 5;
			this.label1.Text = "名前";
			// 
			// textBoxName
			// 
			this.textBoxName.Location = new System.Drawing.Point(191, 27);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size(195, 19);
			this.textBoxName.TabIndex = 6;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(189, 62);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(41, 12);
			this.label2.TabIndex = 7;
			this.label2.Text = "画像名";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(189, 113);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(163, 12);
			this.label3.TabIndex = 9;
			this.label3.Text = "アイコンファイルパス (16x16 BMP)";
			// 
			// buttonReference
			// 
			this.buttonReference.Location = new System.Drawing.Point(359, 124);
			this.buttonReference.Name = "buttonReference";
			this.buttonReference.Size = new System.Drawing.Size(27, 23);
			this.buttonReference.TabIndex = 11;
			this.buttonReference.Text = "...";
			this.buttonReference.UseVisualStyleBackColor = true;
			this.buttonReference.Click += new System.EventHandler(this.buttonReference_Click);
			// 
			// comboBoxImageFilePath
			// 
			this.comboBoxImageFilePath.FormattingEnabled = true;
			this.comboBoxImageFilePath.Items.AddRange(new object[] {
            "ICON_FACILITY",
            "ICON_PRODUCT",
            "ICON_SERVICE"});
			this.comboBoxImageFilePath.Location = new System.Drawing.Point(191, 127);
			this.comboBoxImageFilePath.Name = "comboBoxImageFilePath";
			this.comboBoxImageFilePath.Size = new System.Drawing.Size(155, 20);
			this.comboBoxImageFilePath.TabIndex = 12;
			// 
			// comboBoxImageName
			// 
			this.comboBoxImageName.FormattingEnabled = true;
			this.comboBoxImageName.Items.AddRange(new object[] {
            "RDRA2.0::倉庫.png",
            "RDRA2.0::商品.png",
            "RDRA2.0::サービス.png",
            "RDRA2.0::背景.png",
            "RDRA2.0::機器.png",
            "RDRA2.0::ロケーション.png",
            "RDRA2.0::Webサービス.png",
            "RDRA2.0::通帳.png",
            "RDRA2.0::決済.png",
            "RDRA2.0::お金.png",
            "RDRA2.0::DB.png",
            "RDRA2.0::在庫.png",
            "RDRA2.0::配送.png",
            "RDRA2.0::契約.png",
            "RDRA2.0::搬送機.png",
            "RDRA2.0::運搬機.png"});
			this.comboBoxImageName.Location = new System.Drawing.Point(191, 77);
			this.comboBoxImageName.Name = "comboBoxImageName";
			this.comboBoxImageName.Size = new System.Drawing.Size(195, 20);
			this.comboBoxImageName.TabIndex = 13;
			// 
			// ElementTypeSettingsDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(398, 277);
			this.Controls.Add(this.comboBoxImageName);
			this.Controls.Add(this.comboBoxImageFilePath);
			this.Controls.Add(this.buttonReference);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.listBoxTypes);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BusinessElementTypeSettingDialog";
			this.Text = "ビジネス要素の設定";
			this.Load += new System.EventHandler(this.BusinessElementTypeSettingDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
