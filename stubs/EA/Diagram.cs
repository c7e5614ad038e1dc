// Stand-in for Enterprise Architect's automation interface (EA.Diagram, EA.DiagramObject, EA.DiagramLink,
// EA.SwimlaneDef, EA.Swimlanes), which is not available here. Each object is a view of its row in the model file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace EA
{
	public class Diagram : RowObject
	{
		private SwimlaneDef swimlaneDef;

		internal Diagram(Repository repository, Dictionary<string, object> row) : base(repository, "t_diagram", "Diagram_ID", row)
		{
		}

		public int DiagramID => Number("Diagram_ID");
		public int PackageID => Number("Package_ID");
		public string Name => Text("Name");
		public string DiagramGUID => Text("ea_guid");
		public string ExtendedStyle { get => Text("PDATA"); set => row["PDATA"] = value; }
		public bool HighlightImports { get => Number("HighlightImports") != 0; set => row["HighlightImports"] = value ? 1 : 0; }

		/// <summary>MDG テクノロジーのダイアグラム型 (StyleEx の MDGDgm)</summary>
		public string MetaType => Regex.Match(StyleEx, "MDGDgm=([^;]*);").Groups[1].Value;

		public string StyleEx
		{
			get => Text("StyleEx");
			set => row["StyleEx"] = MetaType == "" || value.Contains("MDGDgm=") ? value : value + "MDGDgm=" + MetaType + ";";
		}

		/// <summary>
		/// AddNew ignores both of its arguments in this stub, so a position string such as
		/// "l=..;r=..;t=..;b=..;" passed as the name has no effect, unlike EA, which places the new
		/// shape by it; set left, right, top and bottom instead.
		/// </summary>
		public Collection DiagramObjects => repository.Collection("SELECT * FROM t_diagramobjects WHERE Diagram_ID = @0", DiagramID,
			r => new DiagramObject(repository, r),
			(name, type) => new DiagramObject(repository, NewRow("Diagram_ID", DiagramID,
				"ObjectStyle", "DUID=" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper() + ";")));

		public Collection DiagramLinks => repository.Collection("SELECT * FROM t_diagramlinks WHERE DiagramID = @0", DiagramID,
			r => new DiagramLink(repository, r));

		/// <summary>選択中の図形 (現在のダイアグラムだけ)</summary>
		public Collection SelectedObjects => new Collection(() => repository.GetCurrentDiagram()?.DiagramID != DiagramID ? new List<object>()
			: DiagramObjects.Cast<DiagramObject>().Where(o => repository.selectedIds.Contains(o.ElementID)).Cast<object>().ToList(), null);

		public DiagramObject GetDiagramObjectByID(int elementId, string duid)
			=> Repository.First(repository.Rows("SELECT * FROM t_diagramobjects WHERE Diagram_ID = @0 AND Object_ID = @1", DiagramID, elementId),
				r => new DiagramObject(repository, r));

		public SwimlaneDef SwimlaneDef => swimlaneDef ?? (swimlaneDef = new SwimlaneDef());

		public override bool Update()
		{
			if (swimlaneDef != null)
			{
				row["Swimlanes"] = swimlaneDef.ToString();
			}
			return base.Update();
		}
	}

	public class DiagramObject : RowObject
	{
		internal DiagramObject(Repository repository, Dictionary<string, object> row) : base(repository, "t_diagramobjects", "Instance_ID", row)
		{
		}

		public int ElementID { get => Number("Object_ID"); set => row["Object_ID"] = value; }
		public int left { get => Number("RectLeft"); set => row["RectLeft"] = value; }
		public int top { get => Number("RectTop"); set => row["RectTop"] = value; }
		public int right { get => Number("RectRight"); set => row["RectRight"] = value; }
		public int bottom { get => Number("RectBottom"); set => row["RectBottom"] = value; }
		public int Sequence { get => Number("Sequence"); set => row["Sequence"] = value; }
		public string Style => Text("ObjectStyle");

		public bool SetStyleEx(string name, string value)
		{
			row["ObjectStyle"] = Regex.Replace(Style, "(^|;)" + Regex.Escape(name) + "=[^;]*;", "$1") + name + "=" + value + ";";
			return true;
		}
	}

	public class DiagramLink : RowObject
	{
		internal DiagramLink(Repository repository, Dictionary<string, object> row) : base(repository, "t_diagramlinks", "Instance_ID", row)
		{
		}

		public int ConnectorID => Number("ConnectorID");
		public string Style => Text("Style");
		public string Geometry { get => Text("Geometry"); set => row["Geometry"] = value; }
		public string Path { get => Text("Path"); set => row["Path"] = value; }
		public bool IsHidden => Number("Hidden") != 0;
	}

	/// <summary>スイムレーンの定義 (Diagram.Update() で t_diagram.Swimlanes に書く)</summary>
	public class SwimlaneDef
	{
		public bool Locked { get; set; }
		public Swimlanes Swimlanes { get; } = new Swimlanes();

		public override string ToString()
			=> "locked=" + Locked.ToString().ToLower() + ";lanes=" + Swimlanes.lanes.Count + ";"
				+ string.Concat(Swimlanes.lanes.Select((lane, i) => i + "=" + lane + ";"));
	}

	public class Swimlanes
	{
		internal readonly List<string> lanes = new List<string>();

		public void Add(string name, int width) => lanes.Add(name + ":" + width);
	}
}
