/*
 * Asks which detail diagram to create: either choice button closes with OK and stores its own
 * caption in DiagramTitle, while Cancel or Esc leaves it empty.
 */
using System;
using System.Windows.Forms;

namespace RDRA20
{
	/// <summary>
	/// ビジネスユースケースの詳細図 (業務フロー図か利用シーン図) を選ぶ
	/// </summary>
	class DiagramChoiceDialog : Form
	{
		private Label label1;
		private Button buttonFlow;
		private Button buttonScene;
		private Button buttonCancel;

		/// <summary>
		/// 選んだダイアグラムの種類。キャンセルしたときは ""
		/// </summary>
		public string DiagramTitle { get; private set; } = "";

		public DiagramChoiceDialog()
		{
			InitializeComponent();
		}

		private void buttonDiagram_Click(object sender, EventArgs _)
		{
			DiagramTitle = ((Button)sender).Text;
		}

		void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.buttonFlow = new System.Windows.Forms.Button();
			this.buttonScene = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 12);
			this.label1.Name = "label1";
			this.label1.Text = "作成するダイアグラムを選んでください。";
			// 
			// buttonFlow
			// 
			this.buttonFlow.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonFlow.Location = new System.Drawing.Point(14, 40);
			this.buttonFlow.Name = "buttonFlow";
			this.buttonFlow.Size = new System.Drawing.Size(100, 23);
			this.buttonFlow.TabIndex = 0;
			this.buttonFlow.Text = "業務フロー図";
			this.buttonFlow.Click += new System.EventHandler(this.buttonDiagram_Click);
			// 
			// buttonScene
			// 
			this.buttonScene.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonScene.Location = new System.Drawing.Point(120, 40);
			this.buttonScene.Name = "buttonScene";
			this.buttonScene.Size = new System.Drawing.Size(100, 23);
			this.buttonScene.TabIndex = 1;
			this.buttonScene.Text = "利用シーン図";
			this.buttonScene.Click += new System.EventHandler(this.buttonDiagram_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(226, 40);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "キャンセル";
			// 
			// DiagramChoiceDialog
			// 
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(313, 75);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonScene);
			this.Controls.Add(this.buttonFlow);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DiagramChoiceDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "関係するダイアグラムを作成する";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
