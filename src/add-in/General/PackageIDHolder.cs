/*
 * Caches package names mapped to package IDs, read from the repository's t_package table through
 * QueryResult. GetInstance hands out one shared instance built for ID 0, which loads every package
 * that has a parent. That instance is reloaded whenever its cache is empty. A non-zero ID instead
 * limits the load to the direct children of that package.
 */
using System;
using System.Collections.Generic;

namespace RDRA20
{
	/// <summary>
	/// Holds package name - package ID pairs.
	/// </summary>
	class PackageIndex
	{
		private static PackageIndex instance;
		private readonly int _packageID;
		private Dictionary<string, int> _packageIDHolder;

		public PackageIndex(int packageID = 0)
		{
			_packageID = packageID;
		}

		static public PackageIndex GetInstance()
		{
			if (instance == null)
			{
				instance = new PackageIndex(0);
				instance.Load();
				return instance;
			}

			// An empty cache is loaded again on each request until a load returns rows.
			if (instance.Count == 0)
			{
				instance.Load();
			}

			return instance;
		}

		public int Count
		{
			get
			{
				return _packageIDHolder.Count;
			}
		}

		public void Load()
		{
			if (_packageIDHolder != null)
			{
				_packageIDHolder.Clear();
			}
			else
			{
				_packageIDHolder = new Dictionary<string, int>();
			}

			string sql;
			if (_packageID == 0)
			{
				sql = "SELECT Name AS NM, Package_ID AS PID FROM t_package WHERE NOT Parent_ID = 0";
			}
			else
			{
				sql = String.Format("SELECT Name AS NM, Package_ID AS PID FROM t_package WHERE Parent_ID = {0}", _packageID);
			}

			QueryResult q = new QueryResult(sql);
			if (!q.HasData())
			{
				return;
			}

			foreach (System.Xml.XmlNode node in q.GetNodes())
			{
				string name = node["NM"].InnerText;
				string package_id = node["PID"].InnerText;

				// When a name repeats, the first row returned keeps it and later IDs are ignored.
				if (!_packageIDHolder.ContainsKey(name))
				{
					int package_id_i = Int32.Parse(package_id);
					_packageIDHolder.Add(name, package_id_i);
				}
			}
		}

		public int GetPackageId(string packageName)
		{
			// 0 doubles as the not-found result, which ElementIndex.RegisterPackage turns into an
			// exception.
			if (packageName == "")
			{
				return 0;
			}

			if (_packageIDHolder.ContainsKey(packageName))
			{
				return _packageIDHolder[packageName];
			}

			return 0;
		}
	}
}
