/*
 * Holds the user's business element types (name, image name, icon path), kept in user settings as
 * one string with ';' between entries and ',' between fields. StoreProvider parses the setting
 * into an ElementTypeStore and saves its ToString() back, with lookups, replacement and removal
 * keyed by name in between.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RDRA20
{
	/// <summary>
	/// ビジネス要素の種類 (名前、画像名、アイコンファイルパス)
	/// </summary>
	class ElementType
	{
		public string name = "";
		public string imageName = "";
		public string imageFilePath = "";

		/// <summary>
		/// すべて入力され、カンマもセミコロンも含まないか
		/// </summary>
		public bool validate()
		{
			foreach (string value in new string[] { name, imageName, imageFilePath })
			{
				// An empty field or an embedded separator would not parse back into the same
				// entry, so such a row is rejected.
				if (value == "" || value.Contains(",") || value.Contains(";"))
				{
					return false;
				}
			}

			return true;
		}
	}

	/// <summary>
	/// ビジネス要素の種類の一覧。設定には "名前,画像名,パス;..." の形で保存する
	/// </summary>
	class ElementTypeStore
	{
		private readonly List<ElementType> _types = new List<ElementType>();

		public ElementTypeStore(string text)
		{
			foreach (string entry in text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] values = entry.Split(',');
				// An entry with fewer than three fields throws IndexOutOfRangeException, and any
				// fields past the third are dropped.
				_types.Add(new ElementType { name = values[0], imageName = values[1], imageFilePath = values[2] });
			}
		}

		public List<string> getNames()
		{
			return _types.Select(t => t.name).ToList();
		}

		public ElementType getDefinitionByKey(string key)
		{
			return _types.Find(t => t.name == key);
		}

		public void addDefinition(ElementType row)
		{
			// Name is the key: a same-named entry is replaced in place and keeps its position;
			// otherwise the row is appended.
			int index = _types.FindIndex(t => t.name == row.name);
			if (index == -1)
			{
				_types.Add(row);
				return;
			}

			_types[index] = row;
		}

		public void deleteByKey(string key)
		{
			_types.RemoveAll(t => t.name == key);
		}

		public override string ToString()
		{
			return string.Join(";", _types.Select(t => t.name + "," + t.imageName + "," + t.imageFilePath));
		}
	}

	/// <summary>
	/// ビジネス要素の種類の一覧をユーザー設定から読み書きする
	/// </summary>
	static class StoreProvider
	{
		static public ElementTypeStore getInstance()
		{
			return new ElementTypeStore(Properties.Settings.Default.ElementTypes);
		}

		static public void save(ElementTypeStore store)
		{
			Properties.Settings.Default.ElementTypes = store.ToString();
			Properties.Settings.Default.Save();
		}
	}
}
