// Stand-in for Enterprise Architect's automation interface (EA.Repository), which is not available here.
// It keeps an EA model in an SQLite file with EA's own t_* tables (schema.sql), so that the add-in's SQL runs as written.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Mono.Data.Sqlite;

namespace EA
{
	public class Repository
	{
		private SqliteConnection connection;
		private readonly List<string> technologies = new List<string>();
		internal readonly Dictionary<string, string> searches = new Dictionary<string, string>();
		private int currentDiagramId;
		internal List<int> selectedIds = new List<int>();

		/// <summary>
		/// A fixed default of 1600 in this stub, unlike EA, where LibraryVersion reports the build
		/// of the installed automation library.
		/// </summary>
		public int LibraryVersion { get; set; } = 1600;
		public string ConnectionString { get; private set; } = "";
		public EASelection CurrentSelection { get; private set; }

		public bool OpenFile(string path)
		{
			connection = new SqliteConnection("Data Source=" + path);
			connection.Open();
			ConnectionString = path;
			// Always true in this stub, where a failure surfaces as an SQLite exception instead,
			// unlike EA, which returns false when it cannot open the model.
			return true;
		}

		/// <summary>モデルの種類 (この代替が開くのは SQLite のファイルだけ)</summary>
		internal string repositoryType = "SL3";

		public string RepositoryType() => repositoryType;

		/// <summary>EA がスタートアップで読み込む MDG テクノロジー文書</summary>
		public void LoadTechnology(string document)
		{
			if (document == "") { return; }
			var doc = new XmlDocument();
			doc.LoadXml(document);
			technologies.Add(((XmlElement)doc.SelectSingleNode("//Documentation")).GetAttribute("id"));
		}

		public bool IsTechnologyEnabled(string id) => technologies.Contains(id);

		public void AddDefinedSearches(string document)
		{
			var doc = new XmlDocument();
			doc.LoadXml(document);
			foreach (XmlElement search in doc.SelectNodes("//Search"))
			{
				searches[search.GetAttribute("Name")] = ((XmlElement)search.SelectSingleNode("SrchOn/RootTable")).GetAttribute("Filter");
			}
		}

		public Project GetProjectInterface() => new Project(this);

		public string SQLQuery(string sql)
		{
			var xml = new StringBuilder("<EADATA><Dataset_0><Data>");
			foreach (var row in Rows(sql))
			{
				xml.Append("<Row>");
				foreach (var cell in row)
				{
					xml.AppendFormat("<{0}>{1}</{0}>", cell.Key, SecurityElement.Escape(Convert.ToString(cell.Value)));
				}
				xml.Append("</Row>");
			}
			return xml.Append("</Data></Dataset_0></EADATA>").ToString();
		}

		public void Execute(string sql) => Run(sql);

		/// <summary>
		/// An id with no row gives null in this stub, unlike EA, whose GetElementByID throws.
		/// </summary>
		public Element GetElementByID(int id) => First(Rows("SELECT * FROM t_object WHERE Object_ID = @0", id), r => new Element(this, r));

		public Package GetPackageByID(int id) => First(Rows("SELECT * FROM t_package WHERE Package_ID = @0", id), r => new Package(this, r));

		public Diagram GetDiagramByID(int id) => First(Rows("SELECT * FROM t_diagram WHERE Diagram_ID = @0", id), r => new Diagram(this, r));

		public Connector GetConnectorByGuid(string guid) => First(Rows("SELECT * FROM t_connector WHERE ea_guid = @0", guid), r => new Connector(this, r));

		public Diagram GetCurrentDiagram() => GetDiagramByID(currentDiagramId);

		public void OpenDiagram(int id)
		{
			currentDiagramId = id;
			selectedIds = new List<int>();
		}

		/// <summary>現在のダイアグラム上で要素を選択する (ホスト用)</summary>
		public void Select(params int[] elementIds) => selectedIds = elementIds.ToList();

		/// <summary>ダブルクリックされた対象 (element, diagram, connector) を選択にする (ホスト用)</summary>
		public void SetContext(string kind, int id)
		{
			string table = kind == "element" ? "t_object WHERE Object_ID" : kind == "diagram" ? "t_diagram WHERE Diagram_ID" : "t_connector WHERE Connector_ID";
			ObjectType type = kind == "element" ? ObjectType.otElement : kind == "diagram" ? ObjectType.otDiagram : ObjectType.otConnector;
			CurrentSelection = new EASelection(new EAContext(this, type, First(Rows("SELECT ea_guid FROM " + table + " = @0", id), r => Convert.ToString(r["ea_guid"]))));
		}

		/// <summary>
		/// Gives the first element passed to Select, or null, rather than the item selected in EA's
		/// project browser, which may also be a package or a diagram.
		/// </summary>
		public object GetTreeSelectedObject() => selectedIds.Count == 0 ? null : GetElementByID(selectedIds[0]);

		/// <summary>
		/// These only print their name and id to standard output; in EA they act on the project
		/// browser, open diagrams or views, so no such effect happens here.
		/// </summary>
		public void ShowInProjectView(object item) => Print("ShowInProjectView", (item as Element)?.ElementID ?? 0);
		public void CloseDiagram(int id) => Print("CloseDiagram", id);
		public void SaveDiagram(int id) => Print("SaveDiagram", id);
		public void ReloadDiagram(int id) => Print("ReloadDiagram", id);
		public void SaveAllDiagrams() => Print("SaveAllDiagrams", 0);
		public void RefreshModelView(int id) => Print("RefreshModelView", id);
		public void AdviseElementChange(int id) => Print("AdviseElementChange", id);
		public void AdviseConnectorChange(int id) => Print("AdviseConnectorChange", id);

		private static void Print(string call, int id) => Console.WriteLine(call + " " + id);

		internal static string NewGuid() => "{" + Guid.NewGuid().ToString().ToUpper() + "}";

		internal static T First<T>(List<Dictionary<string, object>> rows, Func<Dictionary<string, object>, T> make) where T : class
			=> rows.Count == 0 ? null : make(rows[0]);

		internal Collection Collection(string sql, object id, Func<Dictionary<string, object>, object> make, Func<string, string, object> create = null)
			=> new Collection(() => Rows(sql, id).Select(make).ToList(), create);

		/// <summary>ステレオタイプの修飾名 (t_xref の FQName)</summary>
		internal List<string> QualifiedStereotypes(string guid)
		{
			var names = new List<string>();
			foreach (var row in Rows("SELECT Description FROM t_xref WHERE Client = @0 AND Name = 'Stereotypes'", guid))
			{
				foreach (Match m in Regex.Matches(Convert.ToString(row["Description"]), "FQName=([^;]*);"))
				{
					names.Add(m.Groups[1].Value.Trim());
				}
			}
			return names;
		}

		internal void WriteStereotypes(string guid, string type, List<string> names)
		{
			var qualified = names.Where(n => n.Contains("::")).ToList();
			if (qualified.Count == 0) { return; }
			Run("DELETE FROM t_xref WHERE Client = @0 AND Name = 'Stereotypes'", guid);
			Run("INSERT INTO t_xref (XrefID, Name, Type, Visibility, Partition, Description, Client, Supplier) VALUES (@0, 'Stereotypes', @1, 'Public', 0, @2, @3, '<none>')",
				NewGuid(), type, string.Concat(qualified.Select(n => "@STEREO;Name=" + PlainName(n) + ";FQName=" + n + ";@ENDSTEREO;")), guid);
		}

		internal static string PlainName(string stereotype)
		{
			int i = stereotype.LastIndexOf("::", StringComparison.Ordinal);
			return i < 0 ? stereotype : stereotype.Substring(i + 2);
		}

		internal List<Dictionary<string, object>> Rows(string sql, params object[] args)
		{
			return Rows(sql, out _, args);
		}

		internal List<Dictionary<string, object>> Rows(string sql, out List<string> columns, params object[] args)
		{
			var rows = new List<Dictionary<string, object>>();
			using (var command = Command(sql, args))
			using (var reader = command.ExecuteReader())
			{
				columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
				while (reader.Read())
				{
					var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
					for (int i = 0; i < reader.FieldCount; i++)
					{
						row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
					}
					rows.Add(row);
				}
			}
			return rows;
		}

		internal void Run(string sql, params object[] args)
		{
			using (var command = Command(sql, args))
			{
				command.ExecuteNonQuery();
			}
		}

		/// <summary>行を書き込む。キーのない行は挿入し、採番されたキーを受け取る</summary>
		internal void Save(string table, string key, Dictionary<string, object> row)
		{
			var columns = row.Keys.Where(c => !c.Equals(key, StringComparison.OrdinalIgnoreCase)).ToList();
			var values = columns.Select(c => row[c]).ToList();
			if (row.ContainsKey(key))
			{
				values.Add(row[key]);
				Run(string.Format("UPDATE {0} SET {1} WHERE {2} = @{3}", table,
					string.Join(", ", columns.Select((c, i) => "\"" + c + "\" = @" + i)), key, columns.Count), values.ToArray());
				return;
			}
			Run(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", table,
				string.Join(", ", columns.Select(c => "\"" + c + "\"")), string.Join(", ", columns.Select((c, i) => "@" + i))), values.ToArray());
			row[key] = Rows("SELECT last_insert_rowid() AS ID")[0]["ID"];
		}

		private SqliteCommand Command(string sql, object[] args)
		{
			var command = connection.CreateCommand();
			command.CommandText = sql;
			for (int i = 0; i < args.Length; i++)
			{
				command.Parameters.AddWithValue("@" + i, args[i]);
			}
			return command;
		}
	}

	/// <summary>EA のオブジェクトは行の表示: プロパティは読んだ行を持ち、Update() が行を書く</summary>
	public abstract class RowObject
	{
		internal readonly Repository repository;
		private readonly string table;
		private readonly string key;
		internal readonly Dictionary<string, object> row;

		internal RowObject(Repository repository, string table, string key, Dictionary<string, object> row)
		{
			this.repository = repository;
			this.table = table;
			this.key = key;
			this.row = row;
		}

		internal string Text(string column) => row.TryGetValue(column, out object v) && v != null ? Convert.ToString(v) : "";

		internal int Number(string column) => int.TryParse(Text(column), out int n) ? n : 0;

		internal static Dictionary<string, object> NewRow(params object[] columnsAndValues)
		{
			var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < columnsAndValues.Length; i += 2)
			{
				row[(string)columnsAndValues[i]] = columnsAndValues[i + 1];
			}
			return row;
		}

		/// <summary>
		/// Always true in this stub, where SQL failures throw; EA returns false and reports the
		/// reason through GetLastError.
		/// </summary>
		public virtual bool Update()
		{
			repository.Save(table, key, row);
			return true;
		}
	}
}
