/*
 * Builds the MDG technology XML given to EA at startup by loading the TECHNOLOGY resource and
 * appending, under its Stereotypes node, one Stereotype with a base64 bitmap Icon for each stored
 * element type.
 */
using System;
using System.IO;
using System.Xml;

namespace RDRA20
{
	/// <summary>
	/// EA がスタートアップで読み込む MDG テクノロジー
	/// </summary>
	static class Snippet
	{
		/// <summary>
		/// ビジネス要素の種類ごとにステレオタイプを加えたテクノロジー
		/// </summary>
		static public string getFirstTechnology()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(Properties.Resources.TECHNOLOGY);
			XmlNode stereotypes = doc.SelectSingleNode("//Stereotypes");

			ElementTypeStore store = StoreProvider.getInstance();
			foreach (string name in store.getNames())
			{
				ElementType row = store.getDefinitionByKey(name);
				XmlElement stereotype = doc.CreateElement("Stereotype");
				stereotype.SetAttribute("name", row.name);
				stereotype.SetAttribute("image", row.imageName);

				XmlElement icon = doc.CreateElement("Icon");
				icon.SetAttribute("type", "bitmap");
				icon.InnerText = Convert.ToBase64String(readIcon(row.imageFilePath));
				stereotype.AppendChild(icon);
				stereotypes.AppendChild(stereotype);
			}

			return doc.OuterXml;
		}

		/// <summary>
		/// 既定のアイコン (ICON_FACILITY など) か、ファイルのビットマップ
		/// </summary>
		static private byte[] readIcon(string path)
		{
			// A path that names a byte resource yields that built-in icon; anything else is read
			// as a file, and a missing file throws.
			byte[] preset = Properties.Resources.ResourceManager.GetObject(path) as byte[];
			if (preset != null)
			{
				return preset;
			}

			return File.ReadAllBytes(path);
		}
	}
}
