/*
 * Builds a lookup from stereotype-qualified element names to Enterprise Architect elements by
 * walking the model packages found through the shared PackageIndex. The constructor registers a
 * fixed list of package and stereotype pairs, plus one pair per name supplied by StoreProvider.
 * Each registration scans its package tree recursively and keeps only the elements whose
 * stereotype matches. FindElement then answers lookups keyed as "stereotype::name", and handles
 * the エイリアス prefix by trying three named-element stereotypes in turn.
 */
using System;
using System.Collections.Generic;

namespace RDRA20
{
	class ElementIndex
	{
		/// <summary>
		/// Keys are "stereotype::name", and the first element registered under a key wins.
		/// </summary>
		private readonly Dictionary<string, EA.Element> _collection = new Dictionary<string, EA.Element>();
		private readonly PackageIndex _packageIndex = PackageIndex.GetInstance();

		public ElementIndex()
		{
			// A package name missing from the index throws PackageNotFoundException, which aborts
			// construction.
			RegisterPackage("アクター");
			RegisterPackage("バリエーション・条件", "バリエーション");
			RegisterPackage("バリエーション・条件", "条件");
			RegisterPackage("バリエーション・条件", "名前づけられた式");
			RegisterPackage("イベント");
			RegisterPackage("外部システム");
			RegisterPackage("要求モデル図", "RDRA要求");
			RegisterPackage("システムコンテキスト図", "システム");
			RegisterPackage("ビジネスコンテキスト図", "業務");
			RegisterPackage("ビジネスコンテキスト図", "会社");
			RegisterPackage("ビジネスコンテキスト図", "組織");

			foreach (string name in StoreProvider.getInstance().getNames())
			{
				RegisterPackage("ビジネスコンテキスト図", name);
			}

			RegisterPackage("状態モデル図", "状態");
			RegisterPackage("情報モデル図", "情報");
			RegisterPackage("ビジネスユースケース図", "ビジネスユースケース");
			RegisterPackage("ユースケース複合図", "タイマー");
			RegisterPackage("システム外部環境", "アクティビティ");
			RegisterPackage("システム外部環境", "利用シーン");
			RegisterPackage("ダイアグラム", "ユースケース");
			RegisterPackage("ダイアグラム", "画面");
			RegisterPackage("システムコンテキスト図", "説明");
			RegisterPackage("システムコンテキスト図", "テキスト");

		}

		/// <summary>
		/// When the stereotype is omitted, the package name is also used as the stereotype, as with
		/// "アクター".
		/// </summary>
		public void RegisterPackage(string packageName, string stereotype = "")
		{
			if (stereotype == "")
			{
				stereotype = packageName;
			}

			int packageID = _packageIndex.GetPackageId(packageName);
			if (packageID == 0)
			{
				throw new PackageNotFoundException();
			}

			EA.Package package = AddinContext.Repository.GetPackageByID(packageID);
			recSetElementsFrom(package, stereotype);
		}

		private void recSetElementsFrom(EA.Package package, string stereotype)
		{
			foreach (EA.Element element in package.Elements)
			{
				// An element is kept if its stereotype equals the target, or if it is a "custom
				// table" that also carries "RDRA20::" plus the target stereotype.
				if( element.Stereotype != stereotype &&
				    (element.Stereotype != "custom table" ||
				     !element.HasStereotype("RDRA20::" + stereotype))
				   )
				{
					continue;
				}

				string qualifiedName = stereotype + "::" + element.Name;
				setElement(qualifiedName, element);
			}

			foreach (EA.Package subPackage in package.Packages)
			{
				recSetElementsFrom(subPackage, stereotype);
			}
		}

		private void setElement(string name, EA.Element element)
		{
			if (_collection.ContainsKey(name))
			{
				return;
			}

			_collection.Add(name, element);
		}

		public EA.Element FindElement(string qualifiedName)
		{
			// 名前付き要素(条件、バリエーション等)の場合は全検索する
			if (qualifiedName.StartsWith("エイリアス::"))
			{
				foreach (string namedElementStereotype in
				         new string[] {"条件::", "名前づけられた式::", "バリエーション::"})
				{
					// For example, "エイリアス::X" is tried as "条件::X", then "名前づけられた式::X", then
					// "バリエーション::X", and the first hit is returned.
					EA.Element ret = FindElement(qualifiedName.Replace("エイリアス::", namedElementStereotype));
					if (ret != null)
					{
						return ret;
					}
				}

				return null;
			}

			if (!_collection.ContainsKey(qualifiedName))
			{
				return null;
			}

			return _collection[qualifiedName];
		}
	}
}
