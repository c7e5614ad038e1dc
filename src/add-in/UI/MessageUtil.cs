/*
 * Shows message boxes titled with the add-in name. It offers a plain information box, an OK-only
 * box with the error icon for warnings, and a Yes/No question that returns true only for Yes.
 */
using System.Windows.Forms;

namespace RDRA20
{
	/// <summary>
	/// Message Box wrapper. Redefines messsage box title.
	/// </summary>
	class MessageBoxHelper
	{
		static public void ShowInfo(string message)
		{
			MessageBox.Show( message, RDRA20.Properties.Resources.ADDIN_NAME );
		}

		static public void ShowWarning(string message)
		{
			MessageBox.Show(
			message,
			RDRA20.Properties.Resources.ADDIN_NAME,
			MessageBoxButtons.OK,
			MessageBoxIcon.Error );
		}

		static public bool ConfirmYesNo(string message)
		{
			if(MessageBox.Show(
					message,
					RDRA20.Properties.Resources.ADDIN_NAME,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question) == DialogResult.Yes)
			{
				return true;
			}

			return false;
		}
	}
}
