namespace RDRA20
{
	/// <summary>
	/// Holds the repository and the settings window host that EA hands to the add-in.
	/// </summary>
	static class AddinContext
	{
		/// <summary>
		/// Both fields stay null until assigned.
		/// </summary>
		static public EA.Repository Repository;
		static public SettingsWindowHost addin;
	}
}
