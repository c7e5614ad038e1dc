/*
 * Registers two defined searches from the add-in resources and runs them by menu item. Five item
 * names search by the same stereotype, "バリエーション・条件" searches for "custom table", "説明" runs the
 * note search, and any other name does nothing.
 */
namespace RDRA20
{
	class SearchCommands
	{
		static public void RegisterSearches()
		{
			AddinContext.Repository.AddDefinedSearches(RDRA20.Properties.Resources.RDRA_SEARCH);
			AddinContext.Repository.AddDefinedSearches(RDRA20.Properties.Resources.RDRA_NOTE_SEARCH);
		}

		static public void RunSearch(string stereotype)
		{
			string tablename = "";

			switch (stereotype)
			{
				case "ビジネスユースケース":
				case "ユースケース":
				case "画面":
				case "アクティビティ":
				case "情報":
					tablename = stereotype;
					break;
				case "バリエーション・条件":
					tablename = "custom table";
					break;
				case "説明":
					searchNote();
					return;
			}

			if (tablename == "")
			{
				return;
			}

			AddinContext.Repository.GetProjectInterface().RunModelSearch("RDRA_Search", tablename, true);
		}

		static private void searchNote()
		{
			AddinContext.Repository.GetProjectInterface().RunModelSearch("RDRA_Note_Search", "", true);
		}
	}
}
