/*
 * Sets up an RDRA20 repository through direct SQL on the EA tables. InstallModel moves each kind
 * of model element into its own sub-package under モデル要素 and moves RDRA20 elements shown on no
 * diagram into ごみ箱. It also adds the RDRA要求 requirement type and the 分類 property type when they
 * are absent. BuildDiagramCatalog rebuilds a catalog diagram that holds one navigation cell per
 * RDRA20 diagram in one column per kind, and also places each cell on that kind's 一覧 diagram.
 * UpdatePackages must set modelPackages before UpdatePackage reads it.
 */
using System;

namespace RDRA20 {
	/// <summary>
	/// 正規化処理クラス（SQL）
	/// </summary>
	internal class RdraModelSetup {
		private const int DIAGRAM_COUNT = 10;	// ダイアグラムの種類数
		private readonly PackageIndex packageIndex = PackageIndex.GetInstance();
		private PackageIndex modelPackages;
		/// <summary>
		/// Row order fixes the catalog column of each kind; column 0 is the kind name, matched
		/// against MDGDgm titles and package names, and column 1 is the style copied onto its
		/// navigation cells.
		/// </summary>
		private readonly string[,] diag_array = new string[DIAGRAM_COUNT, 2] {
			{ "システムコンテキスト図", "NID=2-29;" },
			{ "要求モデル図", "NID=2-20;" },
			{ "ビジネスコンテキスト図", "NID=2-50;" },
			{ "ビジネスユースケース図", "NID=2-45;" },
			{ "業務フロー図", "NID=2-43;" },
			{ "利用シーン図", "NID=2-42;" },
			{ "バリエーション・条件図", "NID=2-37;" },
			{ "ユースケース複合図", "NID=2-28;" },
			{ "情報モデル図", "NID=2-26;" },
			{ "状態モデル図", "NID=2-51;" }
		};

		/// <summary>
		/// モデル要素パッケージ下の要素をアプリケーションに正規化する
		/// </summary>
		public static void InstallModel() {
			EA.Repository rep = AddinContext.Repository;
			// Diagrams are saved so the SQL below, which checks diagram membership, sees the
			// editor's state.
			rep.SaveAllDiagrams();
			// The tree selection is remembered because RefreshModelView rebuilds the browser; it
			// is shown again afterwards.
			object obj = rep.GetTreeSelectedObject();
			RdraModelSetup setup = new RdraModelSetup();
			setup.UpdatePackages();
			// This must run after UpdatePackages. UpdatePackage moves matching elements even out
			// of ごみ箱, so this call then returns the unplaced ones to it; in the reverse order,
			// trashed elements would be pulled back out.
			setup.DeleteTrash();
			setup.AddRequirement();
			setup.AddProperty();
			rep.RefreshModelView(0);
			rep.ShowInProjectView(obj);
			MessageBoxHelper.ShowInfo("処理が完了しました。");
		}

		/// <summary>
		/// 「モデル要素」パッケージ下の要素のオーナーを各要素の種類に該当するパッケージとする
		/// </summary>
		private void UpdatePackages() {
			int pkgId = this.packageIndex.GetPackageId("モデル要素");
			// Without a モデル要素 package nothing is moved and modelPackages stays unset.
			if (pkgId == 0) {
				return;
			}

			this.modelPackages = new PackageIndex(pkgId);
			this.modelPackages.Load();

			this.UpdatePackage("Actor", "アクター", "アクター");
			this.UpdatePackage("Requirement", "RDRA要求", "要求");
			this.UpdatePackage("Component", "外部システム", "外部システム");
			this.UpdatePackage("Activity", "業務", "業務");
			// Variation and condition tables are Artifacts with the "custom table" stereotype.
			this.UpdatePackage("Artifact", "custom table", "バリエーション・条件");
			this.UpdatePackage("UseCase", "ビジネスユースケース", "ビジネスユースケース");
			this.UpdatePackage("UseCase", "ユースケース", "ユースケース");
			this.UpdatePackage("Trigger", "イベント", "イベント");
			this.UpdatePackage("Trigger", "タイマー", "タイマー");
			this.UpdatePackage("Action", "RDRA機能", "機能");
			this.UpdatePackage("Action", "利用シーン", "利用シーン");
			this.UpdatePackage("Action", "アクティビティ", "アクティビティ");
			this.UpdatePackage("Screen", "画面", "画面");
			this.UpdatePackage("Class", "情報", "情報");
			this.UpdatePackage("State", "状態", "状態");
		}

		private void UpdatePackage(string type, string stereo, string path) {
			int pkgId = this.modelPackages.GetPackageId(path);
			// A kind whose sub-package is missing is left where it is.
			if (pkgId == 0) {
				return;
			}

			// ParentID 0 detaches the element from any parent element, so it sits directly in the
			// package; elements already in it are excluded.
			string sql = string.Format("UPDATE t_object SET Package_ID = {0}, ParentID = 0 WHERE Object_Type = '{1}' AND Stereotype = '{2}' AND NOT Package_ID = {3}",
				pkgId, type, stereo, pkgId);
			AddinContext.Repository.Execute(sql);
		}

		/// <summary>
		/// 「ごみ箱」パッケージの作成
		/// </summary>
		private void DeleteTrash() {
			int pkgId = this.packageIndex.GetPackageId("ごみ箱");
			if (pkgId == 0) {
				return;
			}

			// Only elements that appear on no diagram and carry an RDRA20 stereotype in t_xref are
			// moved.
			string sql = string.Format("UPDATE t_object SET Package_ID = {0}, ParentID = 0 WHERE NOT Package_ID = {1} AND NOT EXISTS (SELECT 1 FROM t_diagramobjects do WHERE t_object.Object_ID = do.Object_ID)", pkgId, pkgId);
			sql += " AND EXISTS (SELECT 1 FROM t_xref r WHERE r.Client = t_object.ea_guid AND r.Name = 'Stereotypes' AND r.Description LIKE '*RDRA20::*')";

			// A JET repository uses '*' as the LIKE wildcard and other databases use '%'; this SQL
			// holds no other '*', so replacing all of them is enough.
			if (AddinContext.Repository.RepositoryType() != "JET") {
				sql = sql.Replace("*", "%");
			}

			AddinContext.Repository.Execute(sql);
		}

		/// <summary>
		/// 「RDRA要求」要求タイプの追加
		/// </summary>
		private void AddRequirement() {
			string sql = "SELECT Requirement FROM t_requiretypes WHERE Requirement = 'RDRA要求'";
			QueryResult da = new QueryResult(sql);
			// The existence check makes repeated runs insert nothing.
			if (da.HasData()) {
				return;
			}

			sql = "INSERT INTO t_requiretypes (Requirement, Description, Notes) VALUES ('RDRA要求', 'RDRA2.0の要求', 'Stereotype:RDRA20::RDRA要求')";
			AddinContext.Repository.Execute(sql);
		}

		/// <summary>
		/// 「分類」プロパティタイプの作成
		/// </summary>
		private void AddProperty() {
			string sql = "SELECT Property FROM t_propertytypes WHERE Property = '分類'";
			QueryResult da = new QueryResult(sql);
			// As with AddRequirement, an existing 分類 row means nothing is inserted.
			if (da.HasData()) {
				return;
			}

			sql = "INSERT INTO t_propertytypes (Property, Description, Notes) VALUES ('分類', 'PropertyType', " +
				@"'Type=Enum;Values=要望,要求,課題,要件;RaQuestUserDefinedAttribute=True;')";
			AddinContext.Repository.Execute(sql);
		}

		/// <summary>
		/// 全ダイアグラムへの表示
		/// </summary>
		public static void BuildDiagramCatalog() {
			RdraModelSetup nor = new RdraModelSetup();
			nor.CreateDiagram();
			AddinContext.Repository.RefreshModelView(0);
			MessageBoxHelper.ShowInfo("処理が完了しました。");
		}

		/// <summary>
		/// 「ダイアグラム」パッケージに集計ダイアグラムを新規作成する
		/// </summary>
		private void CreateDiagram() {
			int pkgId = this.packageIndex.GetPackageId("ダイアグラム");
			if (pkgId == 0) {
				MessageBoxHelper.ShowWarning("「ダイアグラム」パッケージが見つかりません。");
				return;
			}

			EA.Package apkg = AddinContext.Repository.GetPackageByID(pkgId);
			// The catalog diagram is reused when present; otherwise it is created with ten locked
			// swimlanes, each 200 wide, in diag_array order.
			EA.Diagram diag = this.SelectDiagram(apkg, "全ダイアグラム一覧");
			if (diag == null) {
				diag = apkg.Diagrams.AddNew("全ダイアグラム一覧", "Custom");
				for (int i = 0; i < DIAGRAM_COUNT; i++) {
					diag.SwimlaneDef.Swimlanes.Add(this.diag_array[i, 0], 200);
				}
				diag.SwimlaneDef.Locked = true;
				diag.Update();
			}

			// Cells from a previous run are deleted, so each run rebuilds the catalog from
			// scratch.
			QueryResult dac = new QueryResult(string.Format("SELECT o.Object_ID FROM t_object o, t_diagramobjects do WHERE o.Stereotype = 'NavigationCell' AND do.Diagram_ID = {0} AND do.Object_ID = o.Object_ID", diag.DiagramID));
			IdSet ids = new IdSet(dac.GetTexts());
			this.DeleteElement(ids.ToCsv());

			dac = new QueryResult("SELECT Name AS NM, Diagram_ID AS DID, ea_guid AS EAGUID, StyleEx AS STYLE FROM t_diagram WHERE StyleEx LIKE '*MDGDgm=RDRA20::*'");
			if (!dac.HasData()) {
				return;
			}

			// Per-kind counters of cells placed so far; each gives the row in the catalog column
			// and the position on the kind's 一覧 diagram.
			int[] nextY = new int[DIAGRAM_COUNT];
			foreach (System.Xml.XmlNode xn in dac.GetNodes()) {
				string title = this.GetDiagramTitle(xn["STYLE"].InnerText);
				int ind = this.GetDiagramIndex(title);
				// Diagrams whose kind is not listed in diag_array get no cell.
				if (ind != -1) {
					string diagId = xn["DID"].InnerText;
					EA.Element as_obj = apkg.Elements.AddNew("", "Text");
					as_obj.Name = "$diagram://" + xn["EAGUID"].InnerText;
					as_obj.Alias = xn["NM"].InnerText;
					as_obj.Stereotype = "NavigationCell";
					as_obj.Subtype = 82;
					as_obj.StyleEx = this.diag_array[ind, 1];
					as_obj.Update();

					// PDATA1 holds the target diagram's ID, which DiagramWrapper.OpenLinkedDiagram
					// looks up to go back from that diagram to this cell.
					AddinContext.Repository.Execute(string.Format("UPDATE t_object SET PDATA1 = '{0}' WHERE Object_ID = {1}", diagId.Replace("'", "''"), as_obj.ElementID));

					EA.DiagramObject diago = diag.DiagramObjects.AddNew("", "");
					diago.ElementID = as_obj.ElementID;
					// Column ind is 200 wide and each row is 140 tall; the second cell of kind 3
					// spans left 620, right 780, top -190, bottom -305.
					diago.left = 20 + (ind * 200);	// 200づつx軸方向へ並べる
					diago.right = 180 + (ind * 200);
					diago.top = -50 - (nextY[ind] * 140);	// 別のダイアグラムはy軸の長さを加える
					diago.bottom = -165 - (nextY[ind] * 140);
					diago.Update();

					this.SelectElement(as_obj.ElementID, ind, nextY[ind]);
					nextY[ind]++;
				}
			}
		}

		/// <summary>
		/// 集計ダイアグラムの中に配置する要素
		/// </summary>
		/// <param name="id">要素ID</param>
		/// <param name="ind">エレメントの行番号</param>
		/// <param name="nextX">次の列（X軸）の位置</param>
		private void SelectElement(int id, int ind, int nextX) {
			// No cell is added when the kind has no package of that name or that package has no
			// "<name> 一覧" diagram.
			int aPkgId = this.packageIndex.GetPackageId(this.diag_array[ind, 0]);
			if (aPkgId == 0) {
				return;
			}

			string title = this.diag_array[ind, 0] + " 一覧";
			EA.Package apkg = AddinContext.Repository.GetPackageByID(aPkgId);
			EA.Diagram adiag = this.SelectDiagram(apkg, title);
			if (adiag == null) {
				return;
			}

			EA.DiagramObject ado = adiag.DiagramObjects.AddNew("", "");
			ado.ElementID = id;
			// Four cells per row; cell 5 lands in column 1, row 1, spanning left 220, right 380,
			// top -190, bottom -305.
			ado.left = 20 + ((nextX % 4) * 200);    // 横方向には4つづつ並べる
			ado.right = 180 + ((nextX % 4) * 200);
			ado.top = -50 - ((nextX / 4) * 140);
			ado.bottom = -165 - ((nextX / 4) * 140);
			ado.Update();
		}

		/// <summary>
		/// ダイアグラムの種類の順番を取得する
		/// </summary>
		/// <param name="title">ダイアグラム名</param>
		/// <returns>順番</returns>
		private int GetDiagramIndex(string title) {
			// An empty title, returned when a style has no MDGDgm entry, maps to -1 like an
			// unknown kind.
			if (title == "") {
				return -1;
			}
			for (int i = 0; i < DIAGRAM_COUNT; i++) {
				if (title == this.diag_array[i, 0]) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// データベース「diagram」テーブルにある「集計ダイアグラム」のデータの削除
		/// </summary>
		/// <param name="ids">IDのリスト</param>
		private void DeleteElement(string ids) {
			// An empty id list means there are no old cells, and it avoids an empty IN ().
			if (ids == "") {
				return;
			}

			// Cross-references go first and the objects last, so no deleted object leaves
			// references or diagram placements behind.
			string sql = "DELETE FROM t_xref WHERE Client IN (SELECT ea_guid FROM t_object WHERE Object_ID IN (" + ids + "));";
			AddinContext.Repository.Execute(sql);
			sql = "DELETE FROM t_diagramobjects WHERE Object_ID IN (" + ids + ");";
			AddinContext.Repository.Execute(sql);
			sql = "DELETE FROM t_object WHERE Object_ID IN (" + ids + ");";
			AddinContext.Repository.Execute(sql);
		}

		private EA.Diagram SelectDiagram(EA.Package pkg, string sn) {
			try {
				// A missing name throws, which is turned into null here.
				return pkg.Diagrams.GetByName(sn);
			}
			catch (Exception) {
				return null;
			}
		}

		private string GetDiagramTitle(string str) {
			// Reads a ';'-separated key=value style; "MDGDgm=RDRA20::情報モデル図;" gives "情報モデル図", and
			// a style without MDGDgm gives "".
			foreach (string para in str.Split(';')) {
				if (!para.Contains("=")) {
					continue;
				}

				if (para.Split('=')[0] != "MDGDgm") {
					continue;
				}
				return para.Split('=')[1].Replace("RDRA20::", "");
			}
			return "";
		}
	}
}
