/*
 * Drives MainClass through the entry points EA calls: technology start-up, menu items and states,
 * clicks, new-element and new-diagram events, drops and double-clicks. Each test runs on a small
 * model built from concatenated SQL fragments. It then checks the rows left in the model file and
 * the text returned from the calls.
 */
using System.Linq;
using Xunit;
using static RDRA20.Tests.Model;

namespace RDRA20.Tests
{
	/// <summary>
	/// Start-up, menus, searches and the model events, through MainClass as EA calls it.
	/// </summary>
	public class EventTests
	{
		/// <summary>
		/// The flag starts at false, so the result is only what EA_GetMenuState sets for モデルの調整
		/// under the -RDRA2.0 main menu.
		/// </summary>
		static bool MenuEnabled(MainClass addin, EA.Repository repository)
		{
			bool enabled = false, isChecked = false;
			addin.EA_GetMenuState(repository, "MainMenu", "-RDRA2.0", "モデルの調整", ref enabled, ref isChecked);
			return enabled;
		}

		[Fact]
		public void StartUpWarnsBelowVersion15AndOtherwiseLoadsTechnologySearchesAndPackages()
		{
			// A library version of 1400 is below what the warning asks for, so the test expects
			// the warning text and an empty technology string.
			var old = new EA.Repository { LibraryVersion = 1400 };
			object technology = null;
			string shown = Ui.Run(() => technology = new MainClass().EA_OnInitializeTechnologies(old));
			Assert.Contains("バージョン15.0以降が必要です", shown);
			Assert.Equal("", technology);

			// For a normal model, the test expects the RDRA20 technology to be enabled, both
			// searches to be registered in this order, and the ダイアグラム package to be indexed by its
			// Package_ID 2.
			var model = new Model(Package(2, "ダイアグラム", 1));
			Assert.True(model.Repository.IsTechnologyEnabled("RDRA20"));
			Assert.Equal(new[] { "RDRA_Search", "RDRA_Note_Search" }, model.Repository.searches.Keys);
			Assert.Equal(2, PackageIndex.GetInstance().GetPackageId("ダイアグラム"));
			Assert.True(MenuEnabled(model.Addin, model.Repository));

			// When the model is built with SQLSVR as its second argument, the test expects the
			// menu to be disabled and the click to return nothing.
			var server = new Model("", "SQLSVR");
			Assert.False(MenuEnabled(server.Addin, server.Repository));
			Assert.Equal("", server.Click("モデルの調整"));
		}

		[Fact]
		public void MenusListTheItemsAndAreDisabledWithoutAModel()
		{
			// No file is opened, so the items are still listed but モデルの調整 is disabled.
			var addin = new MainClass();
			var repository = new EA.Repository();
			Assert.Equal("-RDRA2.0", addin.EA_GetMenuItems(repository, "MainMenu", ""));
			// A location other than MainMenu or Diagram, such as TreeView, is expected to get no
			// menu at all.
			Assert.Null(addin.EA_GetMenuItems(repository, "TreeView", ""));
			Assert.Contains("-検索", (string[])addin.EA_GetMenuItems(repository, "MainMenu", "-RDRA2.0"));
			Assert.Equal(7, ((string[])addin.EA_GetMenuItems(repository, "MainMenu", "-検索")).Length);
			Assert.Contains("レイアウトの自動調整", (string[])addin.EA_GetMenuItems(repository, "Diagram", "-RDRA2.0"));
			Assert.False(MenuEnabled(addin, repository));
		}

		[Fact]
		public void EachSearchItemPrintsTheElementsThatMatch()
		{
			// Each element is built to match exactly one search item. The note element 16 is found
			// by its Note text, which is set by the UPDATE, and not by its name.
			var model = new Model(Element(10, "UseCase", "ビジネスユースケース", 1, "注文する")
				+ Element(11, "UseCase", "ユースケース", 1, "注文を登録する")
				+ Element(12, "Screen", "画面", 1, "注文画面")
				+ Element(13, "Action", "アクティビティ", 1, "注文を受ける")
				+ Element(14, "Class", "情報", 1, "注文")
				+ Table(15, "条件", 1, "", "")
				+ Element(16, "Note", "説明", 1)
				+ "UPDATE t_object SET Note = '注文は当日中に出荷する' WHERE Object_ID = 16;");

			string[] expected = { "注文する", "注文を登録する", "注文画面", "注文を受ける", "注文", "条件15", "注文は当日中に出荷する" };
			string[] items = { "ビジネスユースケース", "ユースケース", "画面", "アクティビティ", "情報", "バリエーション・条件", "説明" };
			for (int i = 0; i < items.Length; i++)
			{
				// Trim drops the trailing newline, so a single match gives exactly two lines: the
				// header line and one row.
				string[] lines = model.Click(items[i]).Trim().Split('\n');
				Assert.Equal(2, lines.Length);
				Assert.Contains(expected[i], lines[1]);
			}
		}

		[Fact]
		public void NewRdraDiagramHasItsHighlightCleared()
		{
			// Diagram 5 has an RDRA type, so the call is expected to handle it and set
			// HighlightImports to 0. The untyped diagram 6 is not handled and keeps 1, so ordered
			// by Diagram_ID the values read 0, 1.
			var model = new Model(Diagram(5, "業務フロー図", 1) + Diagram(6, "", 1));
			Assert.True(model.Addin.EA_OnPostNewDiagram(model.Repository, new EA.EventProperties("DiagramID", "5")));
			Assert.False(model.Addin.EA_OnPostNewDiagram(model.Repository, new EA.EventProperties("DiagramID", "6")));
			Assert.Equal(new[] { "0", "1" }, model.Values("SELECT HighlightImports FROM t_diagram ORDER BY Diagram_ID"));
		}

		[Fact]
		public void NewStartEndNodeIsRenamedAndNewConditionKindsBecomeCustomTables()
		{
			var model = new Model("INSERT INTO t_object (Object_ID, Object_Type, Name, NType, ea_guid) VALUES (20, 'StateNode', '終了', 4, 'e20'), (21, 'StateNode', '開始と終了', 100, 'e21');"
				+ Element(22, "Artifact", "条件", 1) + Element(23, "Artifact", "バリエーション", 1) + Element(24, "Artifact", "名前づけられた式", 1));
			bool PostNew(int id) => model.Addin.EA_OnPostNewElement(model.Repository, new EA.EventProperties("ElementID", id.ToString()));

			Assert.True(PostNew(20));
			Assert.True(PostNew(21));
			// Both state nodes are expected to lose their names and take them as stereotypes. The
			// empty Name makes Name || '|' || Stereotype read |終了.
			Assert.Equal(new[] { "|終了", "|開始と終了" }, model.Values("SELECT Name || '|' || Stereotype FROM t_object WHERE Object_ID IN (20, 21) ORDER BY Object_ID"));
			Assert.Equal("RDRA20::開始と終了", model.Repository.GetElementByID(21).FQStereotype);

			// The three Artifacts are expected to become custom tables that keep their RDRA20
			// stereotype. Each gets a data tag whose Notes hold the matching resource, ordered by
			// Object_ID 22, 23, 24.
			string output = Ui.Run(() => { PostNew(22); PostNew(23); PostNew(24); });
			Assert.Contains("AdviseElementChange 24", output);
			var condition = model.Repository.GetElementByID(22);
			Assert.Equal("custom table", condition.Stereotype);
			Assert.True(condition.HasStereotype("RDRA20::条件"));
			Assert.Equal(new[] { Properties.Resources.DATA_CONDITION_DETAIL, Properties.Resources.DATA_VARIATION, Properties.Resources.DATA_CONDITION },
				model.Values("SELECT Notes FROM t_objectproperties WHERE Property = 'data' ORDER BY Object_ID"));
			Assert.Equal(Properties.Resources.FORMAT_VARIATION, model.Value("SELECT Notes FROM t_objectproperties WHERE Property = 'dataFormat' AND Object_ID = 23"));
		}

		[Fact]
		public void ActorDroppedOnBusinessFlowGetsItsPartition()
		{
			var model = new Model(Package(2, "業務フロー図", 1) + Diagram(5, "業務フロー図", 2) + Element(10, "Actor", "アクター", 1) + Element(11, "Class", "情報", 1));
			model.Repository.OpenDiagram(5);
			// placed starts at true, so the assertion shows the add-in returned false for the
			// actor. Returning false tells the host not to place the element itself, and the
			// add-in reloads diagram 5 instead.
			bool placed = true;
			string output = Ui.Run(() => placed = model.Addin.EA_OnPreNewDiagramObject(model.Repository, new EA.EventProperties("ID", "10")));
			Assert.False(placed);
			Assert.Contains("ReloadDiagram 5", output);
			Assert.True(model.Addin.EA_OnPreNewDiagramObject(model.Repository, new EA.EventProperties("ID", "11")));

			// The actor drop is expected to create an ActivityPartition classified by element 10
			// in package 2, the diagram's package. Its diagram object's style must include
			// VPartition=1.
			string partition = model.Value("SELECT Object_ID FROM t_object WHERE Object_Type = 'ActivityPartition' AND Classifier = 10 AND Package_ID = 2");
			Assert.Contains("VPartition=1;", model.Value("SELECT ObjectStyle FROM t_diagramobjects WHERE Diagram_ID = 5 AND Object_ID = " + partition));
		}

		[Fact]
		public void DoubleClickOnRdraConnectorEditsNameAndLineStyle()
		{
			// Connector 30 has the stereotype 関係 and a bezier tag. Connector 31 has no stereotype,
			// so the double-click on it is expected to go unhandled.
			var model = new Model(Connector(30, 1, 2, "関係") + Connector(31, 1, 2)
				+ "INSERT INTO t_connectortag (ElementID, Property, VALUE) VALUES (30, '_linestyle', 'bezier'), (31, '_linestyle', 'bezier');");
			string title = "", shownStyle = "";
			bool handled = false;
			Ui.Run(() => handled = model.DoubleClick("connector", 30), form =>
			{
				var dialog = (ConnectorEditDialog)form;
				title = dialog.Text;
				shownStyle = dialog.comboLineType.Text;
				dialog.textName.Text = "注文";
				dialog.comboLineType.Text = "直線";
				Ui.Click(dialog, "buttonOK");
			});
			Assert.True(handled);
			// The expected title is the stereotype 関係 followed by ' : ', with the name still
			// empty.
			Assert.Equal("関係 : ", title);
			Assert.Equal("ベジエ", shownStyle);
			Assert.Equal("注文|関係", model.Value("SELECT Name || '|' || Stereotype FROM t_connector WHERE Connector_ID = 30"));
			// The bezier tag was shown as ベジエ, and choosing 直線 is expected to write direct back to
			// the tag. The stereotype stays 関係.
			Assert.Equal("direct", model.Value("SELECT VALUE FROM t_connectortag WHERE ElementID = 30"));

			Assert.False(model.DoubleClick("connector", 31));

			// Connector 32 has no _linestyle tag, so the dialog is expected to fall back to 直交
			// while showing the current name 参照.
			var untagged = new Model(Connector(32, 1, 2, "関係") + "UPDATE t_connector SET Name = '参照' WHERE Connector_ID = 32;");
			Ui.Run(() => handled = untagged.DoubleClick("connector", 32), form =>
			{
				var dialog = (ConnectorEditDialog)form;
				title = dialog.textName.Text;
				shownStyle = dialog.comboLineType.Text;
				Ui.Click(dialog, "buttonOK");
			});
			Assert.True(handled);
			Assert.Equal("参照", title);
			Assert.Equal("直交", shownStyle);
		}

		[Fact]
		public void UpperDiagramOfADetailDiagramOpens()
		{
			// Element 10 is made composite with PDATA1 6, so diagram 6 is its child diagram.
			// Because element 10 is drawn on diagram 5, opening the linked diagram from 6 is
			// expected to land on 5.
			var model = new Model(Diagram(5, "ビジネスコンテキスト図", 1) + Diagram(6, "ビジネスユースケース図", 1) + Diagram(7, "情報モデル図", 1)
				+ Element(10, "Activity", "業務", 1, "受注") + "UPDATE t_object SET NType = 8, PDATA1 = '6' WHERE Object_ID = 10;"
				+ Shape(5, 10, 0, 0, 100, -60));
			model.Repository.OpenDiagram(6);
			Assert.True(DiagramWrapper.Current().OpenLinkedDiagram());
			Assert.Equal(5, model.Repository.GetCurrentDiagram().DiagramID);

			model.Repository.OpenDiagram(7);
			// Diagram 7 is no element's child diagram, so there is nothing to open.
			Assert.False(DiagramWrapper.Current().OpenLinkedDiagram());
		}

		[Fact]
		public void OpeningADiagramWithACustomTableReloadsIt()
		{
			var model = new Model(Diagram(5, "バリエーション・条件図", 1) + Diagram(6, "情報モデル図", 1) + Table(10, "条件", 1, "", "")
				+ Shape(5, 10, 0, 0, 100, -60) + Element(11, "Class", "情報", 1) + Shape(6, 11, 0, 0, 100, -60));
			// Only the diagram holding a custom table is expected to reload. Trim removes the
			// newline that follows the output line.
			Assert.Equal("ReloadDiagram 5", Ui.Run(() => model.Addin.EA_OnPostOpenDiagram(model.Repository, 5)).Trim());
			Assert.Equal("", Ui.Run(() => model.Addin.EA_OnPostOpenDiagram(model.Repository, 6)));
		}
	}
}
