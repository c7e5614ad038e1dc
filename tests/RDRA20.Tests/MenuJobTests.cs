/*
 * Runs each menu job through MainClass as EA's menu clicks do, on models built from SQL rows. It
 * checks the rows each job leaves: the diagram catalog, elements moved to their packages, related
 * diagrams for the selected element, saved business element types, and the about box. Several jobs
 * are clicked twice, so the checks also show that a second run adds nothing.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static RDRA20.Tests.Model;

namespace RDRA20.Tests
{
	/// <summary>
	/// The menu jobs, through MainClass.EA_MenuClick as EA calls it.
	/// </summary>
	public class MenuJobTests
	{
		[Fact]
		public void DiagramCatalogGetsOneCellPerRdraDiagramInItsLane()
		{
			// Diagrams 5 and 6 have RDRA types, while 4 and 7 are untyped. Diagram 4 shares
			// package 3 with diagram 5 and is expected to receive 5's cell as well.
			var model = new Model(Package(2, "ダイアグラム", 1) + Package(3, "業務フロー図", 1) + Diagram(4, "", 3, "業務フロー図 一覧")
				+ Diagram(5, "業務フロー図", 3, "受注の流れ") + Diagram(6, "情報モデル図", 1, "情報") + Diagram(7, "", 1, "メモ"));
			model.Click("ダイアグラム一覧の更新");
			// The job is clicked a second time, and the Single check below shows that the rerun
			// does not add a second 全ダイアグラム一覧.
			Assert.Contains("処理が完了しました。", model.Click("ダイアグラム一覧の更新"));

			string catalog = model.Value("SELECT Diagram_ID FROM t_diagram WHERE Name = '全ダイアグラム一覧' AND Package_ID = 2");
			Assert.Single(model.Values("SELECT 1 FROM t_diagram WHERE Name = '全ダイアグラム一覧'"));
			// Ordered by RectLeft, the 業務フロー図 cell is expected at 820 and the 情報モデル図 cell at 1620.
			// The untyped メモ gets no cell.
			Assert.Equal(new[] { "受注の流れ|820", "情報|1620" }, model.Values("SELECT o.Alias || '|' || d.RectLeft FROM t_object o, t_diagramobjects d "
				+ "WHERE o.Stereotype = 'NavigationCell' AND d.Object_ID = o.Object_ID AND d.Diagram_ID = " + catalog + " ORDER BY d.RectLeft"));
			Assert.Equal("受注の流れ", model.Value("SELECT o.Alias FROM t_object o, t_diagramobjects d WHERE d.Object_ID = o.Object_ID AND d.Diagram_ID = 4"));
			// The cell links to its diagram through PDATA1, which is 5 here.
			Assert.Equal("5", model.Value("SELECT PDATA1 FROM t_object WHERE Alias = '受注の流れ'"));

			Assert.Contains("「ダイアグラム」パッケージが見つかりません。", new Model("").Click("ダイアグラム一覧の更新"));
		}

		[Fact]
		public void ModelAdjustmentMovesElementsToTheirPackagesAndTrash()
		{
			// Actor 10 and class 11 are drawn on diagram 6, while screen 12 is on no diagram.
			var model = new Model(Package(2, "モデル要素", 1) + Package(3, "アクター", 2) + Package(4, "情報", 2) + Package(5, "ごみ箱", 1)
				+ Diagram(6, "情報モデル図", 1) + Element(10, "Actor", "アクター", 1, "顧客") + Element(11, "Class", "情報", 1, "注文")
				+ Shape(6, 10, 0, 0, 100, -60) + Shape(6, 11, 200, 0, 300, -60) + Element(12, "Screen", "画面", 1, "古い画面"));
			model.Click("モデルの調整");
			Assert.Contains("処理が完了しました。", model.Click("モデルの調整"));

			// Ordered by Object_ID, the actor is expected in package 3 (アクター), the class in 4
			// (情報), and the undrawn screen in 5 (ごみ箱).
			Assert.Equal(new[] { "3", "4", "5" }, model.Values("SELECT Package_ID FROM t_object ORDER BY Object_ID"));
			// The job ran twice, yet the requirement type and the property type must each exist
			// only once.
			Assert.Single(model.Values("SELECT 1 FROM t_requiretypes WHERE Requirement = 'RDRA要求'"));
			Assert.Single(model.Values("SELECT 1 FROM t_propertytypes WHERE Property = '分類'"));
		}

		[Fact]
		public void RelatedDiagramIsCreatedForTheSelectedElement()
		{
			var model = new Model(Package(2, "ビジネスユースケース図", 1) + Package(3, "ユースケース複合図", 1) + Package(4, "業務フロー図", 1)
				+ Diagram(5, "ビジネスコンテキスト図", 1) + Diagram(6, "", 1)
				+ Element(10, "Activity", "業務", 1, "受注") + Element(11, "Actor", "アクター", 1, "顧客") + Element(12, "UseCase", "ユースケース", 1, "注文を登録する")
				+ Element(13, "Class", "情報", 1, "注文") + Element(14, "UseCase", "ビジネスユースケース", 1, "注文する")
				+ Shape(5, 10, 0, 0, 100, -60) + Shape(5, 11, 200, 0, 300, -60) + Shape(5, 12, 400, 0, 500, -60) + Shape(5, 13, 600, 0, 700, -60) + Shape(5, 14, 800, 0, 900, -60)
				+ Connector(30, 10, 11) + Connector(31, 12, 11) + Connector(32, 12, 13) + Connector(33, 14, 11));
			model.Repository.OpenDiagram(5);
			Assert.Contains("要素が選択されていないか、対象外の要素です。", model.Click("関係するダイアグラムを作成する"));

			model.Repository.Select(10);
			// Business 10 is expected to get a ビジネスユースケース図 in a new package 受注 under package 2.
			// The diagram holds only actor 11, which connector 30 links to it.
			Assert.Contains("作成が完了しました。", model.Click("関係するダイアグラムを作成する"));
			var business = model.Repository.GetElementByID(10);
			Assert.Equal("RDRA20::ビジネスユースケース図", business.CompositeDiagram.MetaType);
			Assert.Equal("受注", model.Value("SELECT p.Name FROM t_package p, t_diagram d WHERE d.Package_ID = p.Package_ID AND p.Parent_ID = 2"));
			Assert.Equal(new[] { "11" }, model.Values("SELECT Object_ID FROM t_diagramobjects WHERE Diagram_ID = " + business.CompositeDiagram.DiagramID));

			// Alt+ダブルクリック
			model.Repository.Select(12);
			// The Alt+double-click path calls StereotypeActions directly with the context set to
			// element 12.
			model.Repository.SetContext("element", 12);
			Ui.Run(() => StereotypeActions.TryHandleStereotype(model.Repository.CurrentSelection.Context));
			var usecase = model.Repository.GetElementByID(12).CompositeDiagram;
			Assert.Equal("RDRA20::ユースケース複合図", usecase.MetaType);
			// The use case composite is expected to hold actor 11 and use case 12 itself.
			// Information 13, linked by connector 32, is not in it.
			Assert.Equal(new[] { "11", "12" }, model.Values("SELECT Object_ID FROM t_diagramobjects WHERE Diagram_ID = " + usecase.DiagramID + " ORDER BY Object_ID"));

			model.Repository.Select(14);
			string choices = "";
			// Business use case 14 offers a choice of diagram. The test lists the dialog's buttons
			// and picks 業務フロー図 through buttonFlow.
			model.Click("関係するダイアグラムを作成する", form =>
			{
				choices = string.Join(",", form.Controls.OfType<Button>().Select(b => b.Text));
				Ui.Click(form, "buttonFlow");
			});
			Assert.Equal("キャンセル,利用シーン図,業務フロー図", choices);
			var flow = model.Repository.GetElementByID(14).CompositeDiagram;
			Assert.Equal("RDRA20::業務フロー図", flow.MetaType);
			// The flow diagram's package is expected to hold a partition classified by actor 11,
			// which connector 33 links to element 14.
			Assert.Equal("11", model.Value("SELECT Classifier FROM t_object WHERE Object_Type = 'ActivityPartition' AND Package_ID = " + flow.PackageID));

			model.Repository.OpenDiagram(6);
			// Diagram 6 has no RDRA type, so the job is expected to refuse to run.
			Assert.Contains("このダイアグラムでは実行できません。", model.Click("関係するダイアグラムを作成する"));
		}

		[Fact]
		public void BusinessElementTypesAreEditedSavedAndBecomeStereotypes()
		{
			// The test saves an empty store here and again at the end, so it starts and finishes
			// with no business types saved.
			StoreProvider.save(new ElementTypeStore(""));
			var packages = new[] { "アクター", "バリエーション・条件", "イベント", "外部システム", "要求モデル図", "システムコンテキスト図", "ビジネスコンテキスト図",
				"状態モデル図", "情報モデル図", "ビジネスユースケース図", "ユースケース複合図", "システム外部環境", "ダイアグラム" };
			// The packages get ids 2 to 14 in list order, so element 20 sits in package 8,
			// ビジネスコンテキスト図.
			var model = new Model(string.Concat(packages.Select((name, i) => Model.Package(i + 2, name, 1))) + Model.Element(20, "Class", "倉庫", 8, "東倉庫"));
			string listed = "", selected = "";
			string messages = model.Click("ビジネス要素の設定", form =>
			{
				var list = (ListBox)Ui.Find(form, "listBoxTypes");
				// Clicking add with empty fields is expected to give the first of the two
				// incomplete-input messages.
				Ui.Click(form, "buttonAdd");
				Ui.Find(form, "textBoxName").Text = "倉庫";
				Ui.Find(form, "comboBoxImageName").Text = "RDRA2.0::倉庫.png";
				Ui.Find(form, "comboBoxImageFilePath").Text = "ICON_FACILITY";
				Ui.Click(form, "buttonAdd");
				// A name containing a comma is expected to be refused, which gives the second
				// message. The following add of 商品 succeeds.
				Ui.Find(form, "textBoxName").Text = "在庫,商品";
				Ui.Find(form, "comboBoxImageName").Text = "RDRA2.0::在庫.png";
				Ui.Find(form, "comboBoxImageFilePath").Text = "ICON_PRODUCT";
				Ui.Click(form, "buttonAdd");
				Ui.Find(form, "textBoxName").Text = "商品";
				Ui.Click(form, "buttonAdd");
				listed = string.Join(",", list.Items.Cast<string>());
				// Selecting 倉庫 loads its fields back into the form. Adding under the same name is
				// expected to update the entry, since the saved path ends up as ICON_SERVICE.
				list.SelectedIndex = 0;
				selected = Ui.Find(form, "textBoxName").Text + "|" + Ui.Find(form, "comboBoxImageFilePath").Text;
				Ui.Find(form, "comboBoxImageFilePath").Text = "ICON_SERVICE";
				Ui.Click(form, "buttonAdd");
				// Index 1 is 商品, which is deleted before OK, so only 倉庫 is saved.
				list.SelectedIndex = 1;
				Ui.Click(form, "buttonDelete");
				Ui.Click(form, "buttonOK");
			});

			Assert.Equal(2, messages.Split('\n').Count(l => l.StartsWith("入力内容が不足しているか")));
			Assert.Contains("設定の反映には、Enterprise Architectの再起動が必要です。", messages);
			Assert.Equal("倉庫,商品", listed);
			Assert.Equal("倉庫|ICON_FACILITY", selected);
			Assert.Equal(new[] { "倉庫" }, StoreProvider.getInstance().getNames());
			Assert.Equal("ICON_SERVICE", StoreProvider.getInstance().getDefinitionByKey("倉庫").imageFilePath);
			// A fresh start-up is expected to emit the saved type as a stereotype with its image
			// name and a bitmap icon.
			string technology = (string)new MainClass().EA_OnInitializeTechnologies(new EA.Repository());
			Assert.Contains("<Stereotype name=\"倉庫\" image=\"RDRA2.0::倉庫.png\"><Icon type=\"bitmap\">Qk1", technology);
			// ElementIndex is expected to find element 20 by its type and name joined with ::.
			Assert.Equal(20, new ElementIndex().FindElement("倉庫::東倉庫").ElementID);
			StoreProvider.save(new ElementTypeStore(""));
		}

		[Fact]
		public void AboutShowsNameAndVersion()
		{
			string text = "";
			new Model("").Click("このアドインについて", form =>
			{
				text = Ui.Find(form, "labelName").Text + " " + Ui.Find(form, "labelVersion").Text;
				form.Close();
			});
			Assert.Equal("RDRA2.0 アドイン バージョン 2.0.0.0", text);
		}
	}
}
