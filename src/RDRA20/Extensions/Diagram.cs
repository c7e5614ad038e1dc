/*
 * Wraps one EA diagram and places model elements on it. An instance is chosen by ID, by ID 0 for
 * the current diagram, or from a diagram object. Adding an element to a composite diagram reads
 * the elements linked to it on the current diagram, filters them by the target type, and copies
 * their bounds; for 業務フロー図 it instead creates one activity partition per linked actor. Bounds
 * convert between EA coordinates and Rectangle by negating top, and AddDiagramObject skips
 * elements already shown.
 */
using System.Drawing;

namespace RDRA20 {
	/// <summary>
	/// ダイアグラムクラス
	/// </summary>
	internal class DiagramWrapper {
		private readonly EA.Diagram diag;

		public DiagramWrapper(int diagId) {
			// ID 0 means the diagram open in the editor.
			if (diagId == 0) {
				this.diag = AddinContext.Repository.GetCurrentDiagram();
			}
			else {
				this.diag = AddinContext.Repository.GetDiagramByID(diagId);
			}
		}

		public DiagramWrapper(EA.Diagram obj) {
			this.diag = obj;
		}

		public static DiagramWrapper Current() {
			return new DiagramWrapper(0);
		}

		public static DiagramWrapper CreateDiagram(EA.Collection coll, string sn, string tp) {
			// An empty type, as GetDiagramTypeForStereotype returns for unknown kinds, creates
			// nothing.
			if (tp == "") {
				return null;
			}

			EA.Diagram newDiag = coll.AddNew(sn, "RDRA20::" + tp);
			newDiag.HighlightImports = false;
			// New diagrams hide element and connector stereotypes and are closed right after
			// creation.
			newDiag.ExtendedStyle = "HideStereo=1;HideEStereo=1;";
			newDiag.StyleEx = "HideConnStereotype=1;";
			newDiag.Update();
			AddinContext.Repository.CloseDiagram(newDiag.DiagramID);
			return new DiagramWrapper(newDiag.DiagramID);
		}

		/// <summary>
		/// Strips the technology prefix, so "RDRA20::情報モデル図" gives "情報モデル図".
		/// </summary>
		public string DiagramType => this.diag.MetaType.Replace("RDRA20::", "");

		public string DiagramGuid => this.diag.DiagramGUID;

		private EA.Collection DiagramObjects => this.diag.DiagramObjects;

		public bool IsRdraDiagram() {
			return this.diag != null && this.diag.MetaType.Contains("RDRA20");
		}

		public void ClearHighlight() {
			// Writes only when highlighting is on, which avoids a needless Update.
			if (!this.diag.HighlightImports) {
				return;
			}

			this.diag.HighlightImports = false;
			this.diag.Update();
		}

		public ElementWrapper GetSelectedElement() {
			// Anything other than exactly one selected object yields null.
			if (this.diag.SelectedObjects.Count != 1) {
				return null;
			}

			EA.DiagramObject diagObj = this.diag.SelectedObjects.GetAt(0);
			return ElementWrapper.FromElement(AddinContext.Repository.GetElementByID(diagObj.ElementID));
		}

		public IdSet GetConnectedElementIds(ElementWrapper obj) {
			IdSet aryId = new IdSet();
			// Collects objects on this diagram joined to obj by a connector in either direction.
			QueryResult da = new QueryResult(string.Format("SELECT do.Object_ID FROM t_diagramobjects do WHERE do.Diagram_ID = {0} AND EXISTS (SELECT c.Connector_ID FROM t_connector c WHERE (c.Start_Object_ID = {1} AND c.End_Object_ID = do.Object_ID) OR (c.Start_Object_ID = do.Object_ID AND c.End_Object_ID = {2}))",
				this.diag.DiagramID, obj.ElementId, obj.ElementId));
			if (!da.HasData()) {
				return aryId;
			}

			foreach (string strId in da.GetTexts()) {
				int intId = int.Parse(strId);
				EA.Element element = AddinContext.Repository.GetElementByID(intId);

				// 会社・組織の場合は、内包範囲の要素まで含める
				if (element.Stereotype == "会社" || element.Stereotype == "組織") {
					Rectangle aRect = this.GetElementBounds(intId);
					foreach (EA.DiagramObject dobj in this.diag.DiagramObjects) {
						if (aryId.Contains(dobj.ElementID) || dobj.ElementID == intId) {
							continue;
						}

						// EA stores top and bottom as negative y values growing upward; negating
						// top gives a downward y. For example, top -50 and bottom -165 give Y 50
						// and height 115.
						Rectangle rect = new Rectangle(dobj.left, -dobj.top, dobj.right - dobj.left, dobj.top - dobj.bottom);
						if (!aRect.Contains(rect)) {
							continue;
						}

						EA.Element eele = AddinContext.Repository.GetElementByID(dobj.ElementID);
						if (eele.Stereotype == "会社" || eele.Stereotype == "組織" || eele.Stereotype == "業務") {
							continue;
						}

						aryId.Add(dobj.ElementID);
					}
					continue;
				}

				aryId.Add(intId);
			}
			return aryId;
		}

		public Rectangle GetElementBounds(int id) {
			EA.DiagramObject dObj = this.diag.GetDiagramObjectByID(id, "");
			if (dObj == null) {
				// An element not on this diagram gets an empty rectangle; callers test IsEmpty to
				// skip it.
				return new Rectangle();
			}

			return new Rectangle(dObj.left, -dObj.top, dObj.right - dObj.left, dObj.top - dObj.bottom);
		}

		public void AddElementToDiagram(ElementWrapper obj) {
			Rectangle aRect;
			switch (this.DiagramType) {
				case "ビジネスユースケース図":
				case "利用シーン図":
					this.AddCelledDiagramObject(obj);
					return;
				case "業務フロー図":
					this.AddSwimlaneObject(obj);
					return;
				case "ユースケース複合図":
					// A use-case composite takes the filtered neighbours and also the element
					// itself, at its bounds on the current diagram.
					break;
				default:
					return;
			}
			this.AddCelledDiagramObject(obj);
			// Bounds come from the current diagram, not this one, because the element is copied
			// from there.
			aRect = DiagramWrapper.Current().GetElementBounds(obj.ElementId);
			this.AddFilteredObject(obj.ElementId, aRect);
		}

		private void AddCelledDiagramObject(ElementWrapper obj) {
			DiagramWrapper adiag = DiagramWrapper.Current();
			if (!adiag.IsRdraDiagram()) {
				return;
			}

			IdSet arylist = adiag.GetConnectedElementIds(obj);
			// Bounds are taken from the current diagram, so linked elements keep their positions
			// on the new diagram.
			foreach (EA.DiagramObject dobj in adiag.DiagramObjects) {
				int objId = dobj.ElementID;
				if (!arylist.Contains(objId)) {
					continue;
				}
				this.AddFilteredObject(objId, new Rectangle(dobj.left, -dobj.top, dobj.right - dobj.left, dobj.top - dobj.bottom));
			}
		}

		private void AddFilteredObject(int id, Rectangle rect) {
			string targets;
			// Only 利用シーン図 and ユースケース複合図 filter by stereotype; every other type adds the object
			// unfiltered.
			switch (this.DiagramType) {
				case "利用シーン図":
					targets = "アクター;";
					break;
				case "ユースケース複合図":
					targets = "アクター;ユースケース;";
					break;
				default:
					this.AddDiagramObject(id, rect);
					return;
			}

			ElementWrapper element = ElementWrapper.FromId(id);
			// This is a substring test on the ';' list, so an empty stereotype would always match
			// and is rejected first.
			if (element.Stereotype == "" || !targets.Contains(element.Stereotype)) {
				return;
			}

			this.AddDiagramObject(id, rect);
		}

		public void AddDiagramObject(int id, Rectangle rect, string connectType = "", int order = 0) {
			// An element already shown is left alone, so repeated calls never duplicate objects.
			if (this.diag.GetDiagramObjectByID(id, "") != null) {
				return;
			}

			EA.DiagramObject dobj = this.diag.DiagramObjects.AddNew("", "");
			dobj.ElementID = id;
			// Reverses the negation used by GetElementBounds.
			dobj.top = -rect.Top;
			dobj.bottom = -rect.Bottom;
			dobj.left = rect.Left;
			dobj.right = rect.Right;
			// A "key:value" style such as "VPartition:1" becomes SetStyleEx("VPartition", "1").
			if (connectType.Contains(":")) {
				dobj.SetStyleEx(connectType.Split(':')[0], connectType.Split(':')[1]);
			}

			dobj.Sequence = order;
			dobj.Update();
		}

		private void AddSwimlaneObject(ElementWrapper obj) {
			DiagramWrapper adiag = DiagramWrapper.Current();
			if (!adiag.IsRdraDiagram()) {
				return;
			}

			IdSet arylist = adiag.GetConnectedElementIds(obj);
			// Each linked actor gets the next lane, in the order of the diagram's objects.
			int lane = 0;
			foreach (EA.DiagramObject dobj in adiag.DiagramObjects) {
				int objId = dobj.ElementID;
				if (!arylist.Contains(objId) || ElementWrapper.FromId(objId).Stereotype != "アクター") {
					continue;
				}
				this.AddActivityPartition(objId, lane);
				lane++;
			}
		}

		public void AddActivityPartition(int id, int lane = 0) {
			EA.Package apkg = AddinContext.Repository.GetPackageByID(this.diag.PackageID);
			foreach (EA.Element aele in apkg.Elements) {
				if (aele.Type != "ActivityPartition") {
					continue;
				}
				// An existing partition classified by this actor stops the call, so each actor
				// gets at most one partition per package.
				if (aele.ClassifierID == id) {
					return;
				}
			}

			EA.Element element = apkg.Elements.AddNew("", "ActivityPartition");
			element.ClassifierID = id;
			element.Update();
			// Lanes are 300 wide and 600 tall from x = 20; lane 2 spans left 620 to right 920,
			// with top -20 and bottom -620.
			this.AddDiagramObject(element.ElementID, new Rectangle(20 + (lane * 300), 20, 300, 600), "VPartition:1");
		}

		public void SaveDiagram() {
			AddinContext.Repository.SaveDiagram(this.diag.DiagramID);
		}

		public void ReloadDiagram() {
			AddinContext.Repository.ReloadDiagram(this.diag.DiagramID);
		}

		public bool TryPlaceActorPartition(int id) {
			// Returns false only when it has placed a partition for an actor on a 業務フロー図; every
			// other case returns true.
			if (this.DiagramType != "業務フロー図") {
				return true;
			}

			ElementWrapper aobj = ElementWrapper.FromId(id);
			if (!aobj.IsModelElement()) {
				return true;
			}
			if (aobj.Stereotype != "アクター") {
				return true;
			}

			// The diagram is saved before the partition is added and reloaded afterwards so the
			// new partition is shown.
			this.SaveDiagram();
			this.AddActivityPartition(aobj.ElementId);
			this.ReloadDiagram();

			return false;
		}

		public bool OpenLinkedDiagram() {
			// Looks first for the diagram holding an element whose PDATA1 is this diagram's ID, as
			// the cells from RdraModelSetup.CreateDiagram are. It then falls back to an element
			// whose DefaultDiagram cross-reference points at this diagram's GUID.
			QueryResult da = new QueryResult(string.Format("SELECT do.Diagram_ID FROM t_diagramobjects do, t_object o WHERE o.PDATA1 = '{0}' AND o.NType = 8 AND do.Object_ID = o.Object_ID", this.diag.DiagramID));
			if (!da.HasData()) {
				da = new QueryResult("SELECT do.Diagram_ID FROM t_diagramobjects do, t_xref x, t_object o WHERE x.Name = 'DefaultDiagram' AND x.Supplier = '" +
					this.diag.DiagramGUID.Replace("'", "''") + "' AND x.Client = o.ea_guid AND do.Object_ID = o.Object_ID");
				if (!da.HasData()) {
					return false;
				}
			}

			// When several diagrams match, the first row returned is opened.
			AddinContext.Repository.OpenDiagram(int.Parse(da.GetFirstValue()));
			return true;
		}
	}
}
