// Stand-in for Enterprise Architect's automation interface (EA.Element, EA.TaggedValue, EA.Connector),
// which is not available here. Each object is a view of its row in the model file.
using System.Collections.Generic;
using System.Linq;

namespace EA
{
	public class Element : RowObject
	{
		/// <summary>設定されたステレオタイプ (Update() で t_xref に書く)</summary>
		private List<string> newStereotypes;

		internal Element(Repository repository, Dictionary<string, object> row) : base(repository, "t_object", "Object_ID", row)
		{
		}

		public int ElementID => Number("Object_ID");
		public string ElementGUID => Text("ea_guid");
		public string Type => Text("Object_Type");
		public string Name { get => Text("Name"); set => row["Name"] = value; }
		public string Alias { get => Text("Alias"); set => row["Alias"] = value; }
		public string StyleEx { get => Text("StyleEx"); set => row["StyleEx"] = value; }
		public int ClassifierID { get => Number("Classifier"); set => row["Classifier"] = value; }
		public int Subtype { get => Number("NType"); set => row["NType"] = value; }

		public string Stereotype
		{
			get => Text("Stereotype");
			set => StereotypeEx = value;
		}

		public string StereotypeEx
		{
			get
			{
				var names = repository.QualifiedStereotypes(ElementGUID);
				return names.Count == 0 ? Stereotype : string.Join(",", names);
			}
			set
			{
				newStereotypes = value.Split(',').ToList();
				row["Stereotype"] = Repository.PlainName(newStereotypes[0]);
			}
		}

		public string FQStereotype => StereotypeEx.Split(',')[0];

		public bool HasStereotype(string name) => repository.QualifiedStereotypes(ElementGUID).Contains(name);

		public bool IsComposite
		{
			get => Subtype == 8;
			set => Subtype = value ? 8 : (Subtype == 8 ? 0 : Subtype);
		}

		public Diagram CompositeDiagram => IsComposite ? repository.GetDiagramByID(Number("PDATA1")) : null;

		public bool SetCompositeDiagram(string diagramGuid)
		{
			var rows = repository.Rows("SELECT Diagram_ID FROM t_diagram WHERE ea_guid = @0", diagramGuid);
			if (rows.Count == 0) { return false; }
			Subtype = 8;
			row["PDATA1"] = rows[0]["Diagram_ID"].ToString();
			return true;
		}

		public Collection TaggedValues => repository.Collection("SELECT * FROM t_objectproperties WHERE Object_ID = @0", ElementID,
			r => new TaggedValue(repository, "t_objectproperties", r));

		/// <summary>
		/// This stub always returns true and drops whatever base.Update returns, while EA's
		/// Element.Update returns false when the write fails.
		/// </summary>
		public override bool Update()
		{
			base.Update();
			if (newStereotypes == null) { return true; }
			repository.WriteStereotypes(ElementGUID, "element property", newStereotypes);
			if (newStereotypes.Contains("EAUML::custom table"))
			{
				// EA のプロファイルが custom table に与えるタグ付き値
				foreach (string tag in new[] { "data", "dataFormat" })
				{
					repository.Run("INSERT INTO t_objectproperties (Object_ID, Property, Value, Notes, ea_guid) SELECT @0, @1, '', '', @2 " +
						"WHERE NOT EXISTS (SELECT 1 FROM t_objectproperties WHERE Object_ID = @0 AND Property = @1)", ElementID, tag, Repository.NewGuid());
				}
			}
			newStereotypes = null;
			return true;
		}
	}

	public class TaggedValue : RowObject
	{
		internal TaggedValue(Repository repository, string table, Dictionary<string, object> row) : base(repository, table, "PropertyID", row)
		{
		}

		public string Name => Text("Property");
		public string Value { get => Text("Value"); set => row["Value"] = value; }
		public string Notes { get => Text("Notes"); set => row["Notes"] = value; }
	}

	public class Connector : RowObject
	{
		internal Connector(Repository repository, Dictionary<string, object> row) : base(repository, "t_connector", "Connector_ID", row)
		{
		}

		public int ConnectorID => Number("Connector_ID");
		public string Name { get => Text("Name"); set => row["Name"] = value; }
		public string Stereotype => Text("Stereotype");

		public Collection TaggedValues => repository.Collection("SELECT * FROM t_connectortag WHERE ElementID = @0", ConnectorID,
			r => new TaggedValue(repository, "t_connectortag", r));
	}
}
