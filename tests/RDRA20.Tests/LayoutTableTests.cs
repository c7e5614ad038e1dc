/*
 * Builds small diagrams from SQL rows and checks the layout work. It covers the menu's automatic
 * layout of shapes and tree connectors, and copying a variation table's values into linked
 * condition tables as rows or columns. It also checks the layout classes' rules for sides,
 * connector ends and arrow offsets. Shapes and links name each other by the string ids passed to
 * Shape, and DiagramLayout looks up its nodes by the same ids.
 */
using System.Linq;
using System.Xml;
using Caching;
using Xunit;
using static RDRA20.Tests.Model;

namespace RDRA20.Tests
{
	/// <summary>
	/// レイアウトの自動調整 and バリエーションを条件に反映, and the layout rules they rest on.
	/// </summary>
	public class LayoutTableTests
	{
		/// <summary>
		/// Geometry carries only EDGE, Style names the two ends by their Shape ids and marks the
		/// link TREE=OS, and path is a list of bend points.
		/// </summary>
		static string Link(int diagram, int connector, string source, string target, string edge, string path)
			=> $"INSERT INTO t_diagramlinks (DiagramID, ConnectorID, Geometry, Style, Path) VALUES ({diagram}, {connector}, 'EDGE={edge};', 'SOID={source};EOID={target};TREE=OS;', '{path}');";

		[Fact]
		public void LayoutAlignsShapesAndStraightensTreeConnectorsOnRdraDiagrams()
		{
			// Diagram 5 has an RDRA type and diagram 6 has none, though both hold the same two
			// actors. On diagram 5, A and B are joined by a tree connector with three bend points,
			// and C is not connected.
			var model = new Model(Diagram(5, "ビジネスコンテキスト図", 1) + Diagram(6, "", 1)
				+ Element(10, "Actor", "アクター", 1) + Element(11, "Actor", "アクター", 1) + Element(12, "Actor", "アクター", 1)
				+ Shape(5, 10, 0, 0, 100, -60, "A") + Shape(5, 11, 20, -200, 100, -260, "B") + Shape(5, 12, 300, -20, 400, -70, "C")
				+ Connector(30, 10, 11) + Link(5, 30, "A", "B", "2", "60:-100;70:-150;80:-200;")
				+ Shape(6, 10, 0, 0, 100, -60) + Shape(6, 11, 20, -200, 100, -260));
			model.Repository.OpenDiagram(5);
			string output = model.Click("レイアウトの自動調整");
			Assert.Contains("ReloadDiagram 5", output);
			Assert.Contains("レイアウトの調整が完了しました。", output);
			// A spans 0..100, so B keeps its width of 80 and moves to 10..90, centred under A. C
			// keeps its height of 50 and is centred on A's middle at -30, so it moves to -5..-55.
			Assert.Equal(new[] { "0,0,100,-60", "10,-200,90,-260", "300,-5,400,-55" },
				model.Values("SELECT RectLeft || ',' || RectTop || ',' || RectRight || ',' || RectBottom FROM t_diagramobjects WHERE Diagram_ID = 5 ORDER BY Object_ID"));
			// The tree connector is expected to lose all its bend points and end offsets, and its
			// EDGE changes from 2 to 3.
			Assert.Equal("|SX=0;SY=0;EX=0;EY=0;EDGE=3;", model.Value("SELECT Path || '|' || Geometry FROM t_diagramlinks"));

			model.Repository.OpenDiagram(6);
			model.Click("レイアウトの自動調整");
			// Diagram 6 has no RDRA type, so B keeps its original left edge of 20.
			Assert.Equal("20", model.Value("SELECT RectLeft FROM t_diagramobjects WHERE Diagram_ID = 6 AND Object_ID = 11"));
		}

		static XmlDocument Xml(string text)
		{
			var doc = new XmlDocument();
			doc.LoadXml(text);
			return doc;
		}

		/// <summary>
		/// Parses the Notes of the element's data tag as XML and returns the inner text of each
		/// node that the path selects.
		/// </summary>
		static string[] Cells(Model model, int id, string path)
			=> Xml(model.Value($"SELECT Notes FROM t_objectproperties WHERE Property = 'data' AND Object_ID = {id}"))
				.SelectNodes(path).Cast<XmlNode>().Select(n => n.InnerText).ToArray();

		static string Format(Model model, int id, string path)
			=> Xml(model.Value($"SELECT Notes FROM t_objectproperties WHERE Property = 'dataFormat' AND Object_ID = {id}")).SelectSingleNode(path).InnerText;

		[Fact]
		public void VariationValuesBecomeRowsOfConditionsOnTheRightAndColumnsOfThoseOnTheLeft()
		{
			// The variation table holds three values. Condition 11 already holds 在庫あり beside
			// バリエーション1, and that cell must survive the copy.
			string variation = "<customtable><table><row><column>バリエーション1</column></row><row><column>バリエーション2</column></row><row><column>追加</column></row></table></customtable>";
			string condition = Properties.Resources.DATA_CONDITION_DETAIL.Replace("<column>バリエーション1</column><column>", "<column>バリエーション1</column><column>在庫あり");
			// Condition 11 sits right of the variation, at x 400, and is the target of connector
			// 30. Condition 12 sits left of it, at x 0, and is the source of connector 31.
			var model = new Model(Diagram(5, "バリエーション・条件図", 1)
				+ Table(10, "バリエーション", 1, variation, Properties.Resources.FORMAT_VARIATION)
				+ Table(11, "条件", 1, condition, Properties.Resources.FORMAT_CONDITION_DETAIL)
				+ Table(12, "条件", 1, Properties.Resources.DATA_CONDITION_DETAIL, Properties.Resources.FORMAT_CONDITION_DETAIL)
				+ Shape(5, 10, 200, 0, 300, -100) + Shape(5, 11, 400, 0, 500, -100) + Shape(5, 12, 0, 0, 100, -100)
				+ Connector(30, 10, 11) + Connector(31, 12, 10));
			model.Repository.OpenDiagram(5);
			model.Repository.Select(11);
			// Selecting a condition instead of a variation is expected to be refused with a
			// message.
			Assert.Contains("要素が選択されていないか、対象外の要素です。", model.Click("バリエーションを条件に反映"));

			model.Repository.Select(10);
			Assert.Contains("反映が完了しました。", model.Click("バリエーションを条件に反映"));
			// On the right-hand condition, column 1 is the header 条件 and then one row per
			// variation value, four rows in all.
			Assert.Equal(new[] { "条件", "バリエーション1", "バリエーション2", "追加" }, Cells(model, 11, "//row/column[1]"));
			// row[2] is the バリエーション1 row, so its existing second cell is expected to be kept.
			Assert.Equal("在庫あり", Cells(model, 11, "//row[2]/column[2]")[0]);
			Assert.Equal("4", Format(model, 11, "//grid/@rows"));
			// The test expects row 2 of the new first column to be shaded #F0F0F0 and row 3 to be
			// white.
			Assert.Equal("#F0F0F0", Format(model, 11, "//cell[@row='2'][@col='0']/bgcolor"));
			Assert.Equal("#FFFFFF", Format(model, 11, "//cell[@row='3'][@col='0']/bgcolor"));
			// On the left-hand condition, the values become the columns of the first row, four in
			// all.
			Assert.Equal(new[] { "条件", "バリエーション1", "バリエーション2", "追加" }, Cells(model, 12, "//row[1]/column"));
			Assert.Equal("4", Format(model, 12, "//grid/@columns"));
			// The variation table's own format is expected to show white at row 2.
			Assert.Equal("#FFFFFF", Format(model, 10, "//cell[@row='2'][@col='0']/bgcolor"));
		}

		[Fact]
		public void SidesAreClassifiedAndConnectorsInLineGetTheirSides()
		{
			var model = new Model(Diagram(5, "ビジネスコンテキスト図", 1)
				+ string.Concat(Enumerable.Range(10, 6).Select(id => Element(id, "Actor", "アクター", 1)))
				+ Shape(5, 10, 100, -100, 200, -200, "S") + Shape(5, 11, 100, 0, 200, -50, "T") + Shape(5, 12, 100, -300, 200, -350, "B")
				+ Shape(5, 13, 0, -100, 50, -200, "L") + Shape(5, 14, 300, -100, 350, -200, "R") + Shape(5, 15, 300, -300, 350, -350, "D")
				+ string.Concat(new[] { "T", "B", "L", "R", "D" }.Select((t, i) => Connector(30 + i, 10, 11 + i) + Link(5, 30 + i, "S", t, "1", ""))));
			// S spans 100..200 in x and -100..-200 in y. T lies above it, B below, L to the left
			// and R to the right. D lies below and to the right and overlaps S on neither axis.
			var diagram = model.Repository.GetDiagramByID(5);
			var layout = new DiagramLayout(model.Repository, diagram);
			var connectors = new ConnectorSet(model.Repository, diagram, layout);
			DiagramNode source = layout.GetNode("S");

			var bounds = source.Geometry;
			// The expected results imply that Geometry's y grows downward: y 90 lies above S's top
			// edge and y 210 below its bottom edge.
			Assert.Equal(new[] { Level.Top, Level.Bottom, Level.Left, Level.Right },
				new[] { new GridPoint(150, 90), new GridPoint(150, 210), new GridPoint(90, 150), new GridPoint(210, 150) }.Select(p => p.ClassifyDirection(bounds)).ToArray());

			// T, B, L and R each face S directly, so the ends are expected on opposite sides at
			// distance 0. D shares no span with S, and the test expects -175 for it.
			var sides = connectors.GetConnectorsBySource("S").Select(edge => new { edge, distance = edge.Connect(source, layout.GetNode(edge.TargetId), false) }).ToList();
			Assert.Equal(new[] { Level.Top, Level.Bottom, Level.Left, Level.Right }, sides.Take(4).Select(s => s.edge.StartSide).ToArray());
			Assert.Equal(new[] { Level.Bottom, Level.Top, Level.Right, Level.Left }, sides.Take(4).Select(s => s.edge.EndSide).ToArray());
			Assert.All(sides.Take(4), s => Assert.Equal(0, s.distance));
			Assert.Equal(-175, sides[4].distance);

			// 同じ辺の矢印: 最初は中央、以降は向きごとに一つずつずらす
			Assert.Equal(new[] { 0, 1, 1, 2 }, new[] { Mode.Positive, Mode.Positive, Mode.Negative, Mode.Positive }.Select(m => source.ResolveOffset(Level.Right, m)).ToArray());
			// An ArrowTable built with true is expected to report 0 after an Advance, unlike a
			// node's offsets, which move one step for each further arrow on a side.
			var ignored = new ArrowTable(true);
			ignored.Advance(Level.Top, Mode.None);
			Assert.Equal(0, ignored.Lookup(Level.Top, Mode.None));
		}
	}
}
