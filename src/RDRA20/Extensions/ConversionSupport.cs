/*
 * Runs the two RDRA20 commands that TryHandleStereotype picks by stereotype. CreateSelectedElement
 * copies the selected element and its linked neighbours from the current diagram onto a composite
 * diagram. SyncVariationConditions rebuilds every linked 条件 table so its row or column labels
 * follow the selected バリエーション table. Both commands save the current diagram before reading it,
 * because the neighbour lookup queries stored diagram objects with SQL.
 */
using System.Drawing;

namespace RDRA20 {
	/// <summary>
	/// 要素作成反映支援クラス
	/// </summary>
	internal class StereotypeActions {
		/// <summary>
		/// 要素作成実行処理
		/// </summary>
		/// <returns>処理結果</returns>
		public static bool CreateSelectedElement() {
			DiagramWrapper diag = DiagramWrapper.Current();
			if (!diag.IsRdraDiagram()) {
				MessageBoxHelper.ShowWarning("このダイアグラムでは実行できません。");
				return true;
			}

			ElementWrapper eobj = diag.GetSelectedElement();
			// A null result also covers a selection of zero or several objects.
			if (eobj == null || !eobj.IsModelElement()) {
				MessageBoxHelper.ShowWarning("要素が選択されていないか、対象外の要素です。");
				return true;
			}

			if (eobj.IsCompositeElement()) {
				// Declining is the only path that returns false; every warning and success path
				// returns true.
				if (!MessageBoxHelper.ConfirmYesNo("既に作成済みです。配置されていない要素を追加しますか？")) {
					return false;
				}
			}

			DiagramWrapper cdiag = eobj.GetOrCreateCompositeDiagram();
			if (cdiag == null) {
				MessageBoxHelper.ShowWarning("作成に失敗しました。要素の種類が不適切か、作成先となるパッケージが見つかりません。");
				return true;
			}

			// Saved first so the SQL in GetConnectedElementIds sees unsaved placements on this
			// diagram when AddElementToDiagram copies them.
			diag.SaveDiagram();
			cdiag.AddElementToDiagram(eobj);
			MessageBoxHelper.ShowInfo("作成が完了しました。");
			return true;
		}

		/// <summary>
		/// 現在ダイアグラムとタイトルの取得
		/// </summary>
		/// <param name="typeName">要素の種類</param>
		/// <returns>ダイアグラム名</returns>
		public static string GetDiagramTypeForStereotype(string typeName) {
			// An empty result makes DiagramWrapper.CreateDiagram return null, so unknown kinds
			// create nothing; for ビジネスユースケース the user's choice in the dialog decides the type.
			switch (typeName) {
				case "業務":
					return "ビジネスユースケース図";
				case "ビジネスユースケース":
					using (DiagramChoiceDialog bdlg = new DiagramChoiceDialog()) {
						bdlg.ShowDialog();
						return bdlg.DiagramTitle;
					}
				case "ユースケース":
					return "ユースケース複合図";
				default:
					return "";
			}
		}

		/// <summary>
		/// 変更要素と関連の要素への変更反映
		/// </summary>
		public static void SyncVariationConditions() {
			DiagramWrapper diag = DiagramWrapper.Current();
			if (!diag.IsRdraDiagram()) {
				MessageBoxHelper.ShowWarning("このダイアグラムでは実行できません。");
				return;
			}

			// Only a バリエーション table passes; its labels drive the rebuild of each connected 条件
			// table.
			CustomTableElement obj = diag.GetSelectedElement() as CustomTableElement;
			if (obj == null || !obj.IsConditionKind() || obj.EffectiveStereotype != "バリエーション") {
				MessageBoxHelper.ShowWarning("要素が選択されていないか、対象外の要素です。");
				return;
			}

			// Saved so GetElementBounds and the connector query read current positions.
			diag.SaveDiagram();
			Rectangle baseArea = diag.GetElementBounds(obj.ElementId);

			TableDocument xml = new TableDocument(obj.Data, obj.DataFormat);
			// Passing null recolours the variation table without a reference table.
			xml.ApplyBackgroundColors(null);
			obj.DataFormat = xml.FormatXml;
			AddinContext.Repository.AdviseElementChange(obj.ElementId);

			// Each condition is rebuilt from scratch: the header row or column is copied, then one
			// entry per variation label in variation order. Condition entries whose label matches
			// no variation label are dropped. For example, rows [header, B, C] with labels A, B
			// become header, a row for A, then B's row, and C is gone.
			foreach (int aid in diag.GetConnectedElementIds(obj).Enumerate()) {
				CustomTableElement eobj = ElementWrapper.FromId(aid) as CustomTableElement;
				if (eobj == null || !eobj.IsConditionKind() || eobj.EffectiveStereotype != "条件") {
					continue;
				}

				Rectangle childArea = diag.GetElementBounds(eobj.ElementId);
				// An empty rectangle means the condition is not placed on this diagram, so its
				// side relative to the variation cannot be decided.
				if (childArea.IsEmpty) {
					continue;
				}

				TableDocument xml2 = new TableDocument(eobj.Data, eobj.DataFormat);
				TableDocument txml = new TableDocument();
				// A condition to the right takes variation labels as rows; one at the same x or to
				// the left takes them as columns.
				if (childArea.Left > baseArea.Left) {
					// 下位要素が右側に配置されている場合
					txml.AppendRow(xml2, 0, "");
					foreach (string colName in xml.EnumerateLabels()) {
						bool isMatch = false;
						for (int i = 1; i < xml2.RowCount; i++) {
							if (xml2.GetRowLabel(i) == colName) {
								txml.AppendRow(xml2, i, "");
								isMatch = true;
								break;
							}
						}
						if (!isMatch) {
							// When the counts line up, the condition's row at the output's next
							// position is reused under the new label instead of a fresh row.
							if (xml.RowCount + 1 == xml2.RowCount) {
								txml.AppendRow(xml2, txml.RowCount, colName);
							}
							else {
								txml.AddLabeledRow(colName, xml2);
							}
						}
					}
				}
				else {
					// 上位要素が右側に配置されている場合
					txml.AppendColumn(xml2, 0, "");
					foreach (string rowName in xml.EnumerateLabels()) {
						bool isMatch = false;
						for (int i = 1; i < xml2.ColumnCount; i++) {
							if (xml2.GetColumnName(i) == rowName) {
								txml.AppendColumn(xml2, i, "");
								isMatch = true;
								break;
							}
						}
						if (!isMatch) {
							if (xml.RowCount + 1 == xml2.ColumnCount) {
								txml.AppendColumn(xml2, txml.ColumnCount, rowName);
							}
							else {
								txml.AddLabeledColumn(rowName, xml2);
							}
						}
					}
				}

				// Colours are set by comparing with the original condition table xml2.
				txml.ApplyBackgroundColors(xml2);
				eobj.Data = txml.TableXml;
				eobj.DataFormat = txml.FormatXml;
				AddinContext.Repository.AdviseElementChange(eobj.ElementId);
			}
			MessageBoxHelper.ShowInfo("反映が完了しました。");
		}

		public static bool TryHandleStereotype(EA.EAContext ct) {
			// The first three stereotypes return the creation result; バリエーション always returns true,
			// and no match returns false.
			if (ct.HasStereotype("RDRA20::業務") || ct.HasStereotype("RDRA20::ビジネスユースケース") || ct.HasStereotype("RDRA20::ユースケース")) {
				return CreateSelectedElement();
			}

			if (ct.HasStereotype("RDRA20::バリエーション")) {
				SyncVariationConditions();
				return true;
			}
			return false;
		}
	}
}
