/*
 * Carries user settings over from an earlier version once, guarded by the UpgradeRequired flag,
 * and places or closes the add-in's settings window.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RDRA20
{
	/// <summary>
	/// 設定の引き継ぎと設定ウィンドウの表示を受け持つ
	/// </summary>
	class SettingsWindowHost
	{
		/// <summary>
		/// 以前のバージョンで保存した設定を一度だけ引き継ぐ
		/// </summary>
		public void upgradeSettings()
		{
			if (!Properties.Settings.Default.UpgradeRequired)
			{
				return;
			}

			Properties.Settings.Default.Upgrade();
			// Clearing the flag and saving it keeps later starts from upgrading again.
			Properties.Settings.Default.UpgradeRequired = false;
			Properties.Settings.Default.Save();
		}

		/// <summary>
		/// 設定ウィンドウを画面の中央に置く
		/// </summary>
		public void initDialog(Form form)
		{
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			// For example, a 400-wide form on a 1920-wide area that starts at 0 gets Left (1920 -
			// 400) / 2 = 760, and the top is found the same way.
			form.Location = new Point(area.Left + (area.Width - form.Width) / 2, area.Top + (area.Height - form.Height) / 2);
		}

		public void terminate(Form form)
		{
			form.Close();
		}
	}
}
