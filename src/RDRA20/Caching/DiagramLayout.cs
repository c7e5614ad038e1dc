/*
 * Loads the shapes of an EA diagram, with each element's stereotype (or object type) and parent ID
 * read by SQL, and adjusts their layout. DiagramLayout wraps each shape in a DiagramNode.
 * LinkParents records parent-child links, and AssignSlots must follow it because it uses those
 * links to snap centers to shared X/Y base values. RouteConnectors lets TREE-routed edges from a
 * ConnectorSet register on their end nodes and shifts their end points. Geometry changes go into
 * the EA objects and reach the repository only when SaveAll calls Update on changed nodes;
 * RepositoryQuery answers lookups from the XML of Repository.SQLQuery.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Caching
{
    /// <summary>
    /// 図形の集合
    /// </summary>
    sealed class DiagramLayout : IEnumerable<DiagramNode>
    {

        /// <summary>
        /// Nodes are looked up both by EA element ID and by DUID string, as the two GetNode
        /// overloads show.
        /// </summary>
        private readonly KeyedItemCollection items = new KeyedItemCollection();
        /// <summary>
        ///  X座標の基準値のコンテナ
        /// </summary>
        private readonly List<int> xValues = new List<int>();
        /// <summary>
        ///  Y座標の基準値のコンテナ
        /// </summary>
        private readonly List<int> yValues = new List<int>();
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="rp">リポジトリ</param>
        /// <param name="diagram">ダイアグラム</param>
        public DiagramLayout(EA.Repository rp, EA.Diagram diagram)
        {
            // Element IDs of the shapes currently selected; when this stays empty, every shape
            // counts as selected.
            var oIDs = new List<int>();
            // One query fetches type, stereotype and parent ID for every element on this diagram;
            // each shape below is then looked up in its XML result by OID.
            var query = new RepositoryQuery(rp, string.Format("SELECT o.Object_ID AS OID, o.Object_Type AS TYP, o.Stereotype AS ST, o.ParentID AS PID FROM t_object o WHERE EXISTS (SELECT 1 FROM t_diagramobjects d WHERE d.Object_ID = o.Object_ID AND d.Diagram_ID = {0})", diagram.DiagramID));
            foreach (EA.DiagramObject obj in diagram.SelectedObjects)
            {
                oIDs.Add(obj.ElementID);
            }
            foreach (EA.DiagramObject obj in diagram.DiagramObjects)
            {
                bool isSelected = true;
                // With a selection, only the selected shapes are marked selected; unselected nodes
                // later report HasStereotype false and are skipped by linking, leaf snapping and
                // routing.
                if (oIDs.Count > 0)
                {
                    if (!oIDs.Contains(obj.ElementID))
                    {
                        isSelected = false;
                    }
                }
                string stereo = query.GetValue("OID", obj.ElementID.ToString(), "ST");
                // An element without a stereotype falls back to its Object_Type, so the value
                // stays empty only when both columns are empty or the row is missing.
                if (stereo == "")
                {
                    stereo = query.GetValue("OID", obj.ElementID.ToString(), "TYP");
                }
                // PID stays a string here; DiagramNode parses it, and a value that does not parse
                // becomes 0.
                string pid = query.GetValue("OID", obj.ElementID.ToString(), "PID");
                var node = new DiagramNode(obj, stereo, pid, isSelected);
                items.Add(node);
            }
        }

        /// <summary>
        /// EAのオブジェクトIDを使って図形を取得する
        /// </summary>
        /// <param name="id">EAのオブジェクトID</param>
        /// <returns>指定した図形</returns>
        public DiagramNode GetNode(int id) => items[id];

        /// <summary>
        /// 図形の一意IDを使って図形を取得する
        /// </summary>
        /// <param name="uniqueId">図形の一意ID</param>
        /// <returns>指定した図形</returns>
        public DiagramNode GetNode(string uniqueId) => items[uniqueId];


        /// <summary>
        /// キャンバス親子関係修正
        /// </summary>
        public void LinkParents()
        {
            // Only selected nodes with a nonzero ParentId are linked; the parent receives the
            // child's element ID, which AssignSlots later resolves with GetNode(int).
            foreach (var node in items)
            {
                if (node.HasStereotype() && node.ParentId != 0)
                {
                    var parent = GetNode(node.ParentId);

                    // 親に自分を追加
                    if (parent != null && StyleRules.HasSingleParent(node.Stereotype))
                    {
                        // StyleRules.HasSingleParent returns true for every stereotype, so only
                        // the null check on the parent decides here.
                        parent.AddChild(node.ElementId);
                    }
                }
            }
        }

        /// <summary>
        /// 座標補正
        /// </summary>
        public void AssignSlots()
        {
            // 図形のX、Y座標のコンテナを作成
            foreach (var node in items)
            {
                // Children are only filled by LinkParents, so without that call this loop snaps
                // nothing.
                if (node.HasChildren())
                {
                    var bounds = node.Geometry;
                    // The parent's own center is appended unconditionally, so it becomes a base
                    // value for its children even if it lies close to an existing base.
                    xValues.Add(bounds.Center.X);
                    yValues.Add(bounds.Center.Y);

                    // 子レーン以外の図形がX座標の影響を受けるのは防止したい
                    foreach (var child in node.GetChildIds())
                    {
                        // Children are snapped in the order they were added; a child that matches
                        // no base within 30 adds its own center as a new base, which later nodes
                        // may snap to.
                        var childNode = GetNode(child);
                        AlignX(childNode);
                        AlignY(childNode);
                    }
                }
            }

            // ID.Parentの指定で対象レーンに配置された図形の座標をレーンの座標に合わせる
            foreach (var node in items)
            {
                // Catches selected leaf nodes whose ParentId does not resolve to a node here;
                // leaves with a parent on the diagram were already snapped as children in the
                // first pass.
                if (node.HasStereotype() && !node.HasChildren() && GetNode(node.ParentId) == null)
                {
                    if (StyleRules.HasSingleParent(node.Stereotype))
                    {
                        AlignX(node);
                        AlignY(node);
                    }
                }
            }
        }
        /// <summary>
        /// X座標を修正
        /// </summary>
        /// <param name="node">修正する図形</param>
        void AlignX(DiagramNode node)
        {
            // Geometry returns a fresh NodeBounds, so the adjusted copy must be assigned back
            // through the setter for the EA object to change.
            NodeBounds bounds = node.Geometry;
            // The first base within 30 wins, in insertion order. Example: with bases [100], a
            // center of 120 differs by 20 and snaps to 100; a center of 135 differs by 35 and is
            // appended as a new base.
            foreach (int i in xValues)
            {
                if (Math.Abs(bounds.Center.X - i) < 30)
                {
                    // CenterX keeps the width and moves left and right; width 80 and base 100 give
                    // left 60 and right 140.
                    bounds.CenterX = i;
                    node.Geometry = bounds;
                    return;	// 修正したら抜ける
                }
            }
            // Reached only when no base matched; the unchanged center becomes a new base.
            xValues.Add(bounds.Center.X);
        }
        /// <summary>
        /// Y座標を修正
        /// </summary>
        /// <param name="node">修正する図形</param>
        void AlignY(DiagramNode node)
        {
            // Same rule as AlignX on the vertical axis, using yValues and the negated top and
            // bottom values held by NodeBounds.
            NodeBounds bounds = node.Geometry;
            foreach (int i in yValues)
            {
                if (Math.Abs(bounds.Center.Y - i) < 30)
                {
                    bounds.CenterY = i;
                    node.Geometry = bounds;
                    return;	// 修正したら抜ける
                }
            }
            yValues.Add(bounds.Center.Y);
        }

        /// <summary>
        /// 図形の変更を保存
        /// </summary>
        public void SaveAll()
        {
            // Each node writes to EA only if its geometry changed; edges are committed separately
            // through ConnectorSet.RefreshAll.
            foreach (var node in items)
            {
                node.Save();
            }
        }

        /// <summary>
        /// 図形をクリア
        /// </summary>
        public void Clear()
        {
            // Only the nodes are dropped; the X and Y base lists keep their values.
            items.Clear();
        }

        /// <summary>
        /// 図形が一つも存在しないかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            return items.Count == 0;
        }

        /// <summary>
        /// In the first pass every edge touching a selected node is connected and registered on
        /// that node under the key Edge.Connect returns, where zero means not registered. The
        /// second pass projects the end of each registered edge that has points onto that node and
        /// shifts it.
        /// </summary>
        public void RouteConnectors(ConnectorSet connectors)
        {
            foreach (var node in items)
            {
                if (node.HasStereotype())
                {
                    // As source, Connect gets this node first and true as the third argument; an
                    // edge whose target is not a node here is skipped.
                    foreach (Edge edge in connectors.GetConnectorsBySource(node.UniqueId))
                    {
                        var target = GetNode(edge.TargetId);
                        if (target != null)
                        {
                            int x = edge.Connect(node, target, true);
                            if (x != 0)
                            {
                                // Keys may collide; OrderedConnectorMap moves a repeated key up to
                                // the next free one, and the second pass visits edges in ascending
                                // key order.
                                node.AddConnector(x, edge);
                            }
                        }
                    }
                    // The same edge can also be registered on its target node, with false as the
                    // third argument to Connect.
                    foreach (Edge edge in connectors.GetConnectorsByTarget(node.UniqueId))
                    {
                        var source = GetNode(edge.SourceId);
                        if (source != null)
                        {
                            int x = edge.Connect(source, node, false);
                            if (x != 0)
                            {
                                node.AddConnector(x, edge);
                            }
                        }
                    }
                }
            }
            foreach (var node in items)
            {
                foreach (var edge in node.GetConnectors())
                {
                    // Edges without points are left untouched.
                    if (edge.PointCount != 0)
                    {
                        if (node.UniqueId == edge.SourceId)
                        {
                            // The first point is pulled onto this node's bounds before the offset
                            // is applied.
                            edge.FirstPoint = edge.FirstPoint.ProjectOnto(node.Geometry);
                            // The turn comes from the start side and both centers; ResolveOffset
                            // advances this node's ArrowTable entry for that side before returning
                            // the offset.
                            GridPoint targetCenter = GetNode(edge.TargetId).Center;
                            Mode turn = SideExtensions.ChooseTurn(edge.StartSide, node.Center, targetCenter);
                            int x = node.ResolveOffset(edge.StartSide, turn);
                            edge.ShiftFirstEnd(turn, x);
                        }
                        else
                        {
                            edge.LastPoint = edge.LastPoint.ProjectOnto(node.Geometry);
                            GridPoint sourceCenter = GetNode(edge.SourceId).Center;
                            // ChooseTurn gets the centers in source-to-target order, and its
                            // result is mirrored for the target end; None stays None.
                            Mode turn = DirectionExtensions.Opposite(SideExtensions.ChooseTurn(edge.EndSide, sourceCenter, node.Center));
                            int x = node.ResolveOffset(edge.EndSide, turn);
                            edge.ShiftLastEnd(turn, x);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yields the nodes in the order the inner collection enumerates them, without exposing
        /// that collection.
        /// </summary>
        public IEnumerator<DiagramNode> GetEnumerator()
        {
            foreach (var node in items)
            {
                yield return node;
            }
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Wraps one EA.DiagramObject with its stereotype, parsed parent ID, DUID, child element IDs,
    /// attached edges and per-side arrow offsets; geometry is read from and written to the EA
    /// object directly.
    /// </summary>
    sealed class DiagramNode
    {
        private readonly EA.DiagramObject obj;
        /// <summary>
        /// Set once any Geometry assignment actually changes a coordinate, and it stays true after
        /// that.
        /// </summary>
        private bool changed;
        /// <summary>
        /// Built with IsFixed(), which StyleRules answers with false for every stereotype.
        /// </summary>
        private readonly ArrowTable arrows;
        private readonly string stereotype;
        private readonly int parentId;
        private string uniqueId;
        private int elementId;
        private readonly List<int> children = new List<int>();
        /// <summary>
        /// The initializer is always replaced by sel in the constructor.
        /// </summary>
        private readonly bool selected = true;
        /// <summary>
        /// Keyed by the value Edge.Connect returned, with collisions shifted upward.
        /// </summary>
        private readonly OrderedConnectorMap connectors = new OrderedConnectorMap();

        public DiagramNode(EA.DiagramObject dob, string st, string pid, bool sel)
        {
            obj = dob;
            stereotype = st;
            // On a missing or non-numeric PID, TryParse leaves parentId at 0, which LinkParents
            // treats as no parent.
            int.TryParse(pid, out parentId);
            ElementId = obj.ElementID;
            // If the style string has no DUID entry, UniqueId stays null.
            ParseUniqueId();
            selected = sel;
            // Runs after stereotype is assigned, since IsFixed reads Stereotype.
            arrows = new ArrowTable(IsFixed());
        }

        public string UniqueId
        {
            get { return uniqueId; }
            private set { uniqueId = value; }
        }
        public int ElementId
        {
            get { return elementId; }
            private set { elementId = value; }
        }

        public string Stereotype => stereotype;
        public int ParentId => parentId;

        public NodeBounds Geometry
        {
            // Apply writes the bounds into the EA object and returns whether anything differed;
            // the |= keeps an earlier change flagged when a later assignment changes nothing.
            set { changed |= value.Apply(obj); }
            get
            {
                // Each read builds a new snapshot from the object's current coordinates.
                return new NodeBounds(obj);
            }
        }
        public GridPoint Center
        {
            get
            {
                return new NodeBounds(obj).Center;
            }
        }

        public bool HasChildren() => children.Count != 0;
        /// <summary>
        /// Unselected nodes always report false, which keeps them out of linking, leaf snapping and
        /// routing.
        /// </summary>
        public bool HasStereotype()
        {
            if (!selected)
            {
                return false;
            }
            return StyleRules.HasValue(Stereotype);
        }
        public bool IsFixed() => StyleRules.IsFixed(Stereotype);
        public void AddChild(int i) => children.Add(i);
        public IEnumerable<int> GetChildIds()
        {
            foreach (var id in children)
            {
                yield return id;
            }
        }
        public void AddConnector(int i, Edge edge) => connectors.AddUnique(i, edge);
        public IEnumerable<Edge> GetConnectors()
        {
            foreach (var edge in connectors)
            {
                yield return edge;
            }
        }
        public void Save()
        {
            // Skips Update when no coordinate changed, so untouched shapes are not written back.
            if (!changed)
            {
                return;
            }
            obj.Update();
        }
        private void ParseUniqueId()
        {
            string style = obj.Style;
            // Each entry is trimmed before matching, so " DUID=abc" counts; the text between the
            // first and second '=' becomes UniqueId.
            foreach (string item in style.Split(';'))
            {
                if (item.Trim().StartsWith("DUID="))
                {
                    UniqueId = item.Split('=')[1];
                    return;
                }
            }
        }
        /// <summary>
        /// While the None slot of the side is still 0, that slot is advanced instead of the one for
        /// mode; the result is always read from the mode slot.
        /// </summary>
        public int ResolveOffset(Level side, Mode mode)
        {
            if (arrows.Lookup(side, Mode.None) == 0)
            {
                arrows.Advance(side, Mode.None);
            }
            else
            {
                arrows.Advance(side, mode);
            }
            return arrows.Lookup(side, mode);
        }
    }

    /// <summary>
    /// Snapshot of a diagram object's rectangle, with EA's top and bottom stored negated; Height,
    /// Contains and the center are all computed on these negated values.
    /// </summary>
    sealed class NodeBounds
    {
        private int left;
        private int top;
        private int right, bottom;

        public NodeBounds(EA.DiagramObject obj)
        {
            left = obj.left;
            // Negating here and again in Apply makes a round trip lossless, so Apply on an
            // unmodified snapshot returns false.
            top = -obj.top;
            right = obj.right;
            bottom = -obj.bottom;
        }

        public bool Apply(EA.DiagramObject obj)
        {
            // Compares in EA's sign convention; equal coordinates mean no write and no changed
            // flag.
            if (obj.left == left && obj.top == -top && obj.right == right && obj.bottom == -bottom)
            {
                return false;
            }
            obj.left = left;
            obj.top = -top;
            obj.right = right;
            obj.bottom = -bottom;
            return true;
        }

        /// 真ん中
        public GridPoint Center => new GridPoint((left + right) / 2, (top + bottom) / 2);

        /// 真ん中X
        public int CenterX
        {
            set
            {
                // Width is read before left and right move, so the shape keeps its size around the
                // new center.
                int i = Width;
                left = value - (i / 2);
                right = value + (i / 2);
            }
        }

        /// 真ん中Y
        public int CenterY
        {
            set
            {
                // Height is read first for the same reason, keeping the vertical size around the
                // new center.
                int i = Height;
                top = value - (i / 2);
                bottom = value + (i / 2);
            }
        }

        /// 高さ
        public int Height => bottom - top;
        /// 幅
        public int Width => right - left;

        /// <summary>
        /// 座標が範囲内かを判定する処理
        /// </summary>
        /// <param name="p">座標x,y</param>
        /// <returns>範囲内かどうか</returns>
        public bool Contains(GridPoint p)
        {
            // Points exactly on the top, bottom, left or right edge count as inside.
            if (p.Y < top || p.Y > bottom)
            {
                return false;
            }
            if (p.X < left || p.X > right)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 方向をの場所を返す処理
        /// </summary>
        /// <param name="cd">方向</param>
        /// <returns>その方向の座標x,y</returns>
        public GridPoint GetEdgePoint(Level cd)
        {
            // Starts from the center and replaces one coordinate, so Top gives the middle of the
            // top edge; any other Level value returns the center itself.
            GridPoint p = Center;
            switch (cd)
            {
                case Level.Top:
                    p.Y = top;
                    break;
                case Level.Right:
                    p.X = right;
                    break;
                case Level.Bottom:
                    p.Y = bottom;
                    break;
                case Level.Left:
                    p.X = left;
                    break;
            }
            return p;
        }
    }

    static class DirectionExtensions
    {
        /// <summary>
        /// 反対方向
        /// </summary>
        public static Mode Opposite(this Mode cd)
        {
            // None and any other value map to None.
            if (cd == Mode.Positive)
            {
                return Mode.Negative;
            }
            if (cd == Mode.Negative)
            {
                return Mode.Positive;
            }
            return Mode.None;
        }
        /// <summary>
        /// 方向：Left or Top=-1、なし=0、Right or Bottom=1
        /// </summary>
        public static int Sign(this Mode cd)
        {
            if (cd == Mode.Positive)
            {
                return 1;
            }
            if (cd == Mode.Negative)
            {
                return -1;
            }
            return 0;
        }
    }

    static class StyleRules
    {
        /// <summary>
        /// 判定対象かどうか
        /// </summary>
        /// <param name="s">ステレオタイプ</param>
        /// <returns>判定結果</returns>
        public static bool HasValue(string s)
        {
            // Only the exact empty string is rejected; null counts as a value.
            if (s == "")
                return false;
            return true;
        }
        /// <summary>
        /// 座標修正しないもの
        /// </summary>
        /// <param name="s">ステレオタイプ</param>
        /// <returns>判定結果</returns>
        public static bool IsFixed(string s)
        {
            // Returns false for every stereotype, so no ArrowTable is built as fixed.
            return false;
        }
        /// <summary>
        /// 親子N:M関係ではあり得ないもの
        /// </summary>
        /// <param name="s">ステレオタイプ</param>
        /// <returns>判定結果</returns>
        public static bool HasSingleParent(string s)
        {
            // Returns true for every stereotype, so the stereotype never blocks parent linking or
            // leaf snapping.
            return true;
        }

        /// <summary>
        /// Same test as HasValue, applied here to connector stereotypes.
        /// </summary>
        public static bool HasContent(string s)
        {
            if (s == "") return false; else return true;
        }

        public static bool IsTreeStyle(string st)
        {
            // Matches substrings including the trailing semicolon, so a TREE entry at the very end
            // of a style without ';' is not counted.
            if (st.Contains("TREE=OR;") || st.Contains("TREE=OS;"))
                return true;
            return false;
        }

        public static int DefaultSpacingX = 5;
        public static int DefaultSpacingY = 5;
    }

    /// <summary>
    /// Holds the visible, TREE-routed diagram links that have a stereotype or type, indexed by
    /// connector ID, with separate source and target DUID maps for lookup by node.
    /// </summary>
    sealed class ConnectorSet
    {

        private readonly Dictionary<int, Edge> connectors = new Dictionary<int, Edge>();
        private readonly Dictionary<int, string> sources = new Dictionary<int, string>();
        private readonly Dictionary<int, string> targets = new Dictionary<int, string>();
        /// <summary>
        /// The layout must already hold its nodes, since each Edge is built with it.
        /// </summary>
        public ConnectorSet(EA.Repository re, EA.Diagram diagram, DiagramLayout layout)
        {
            var query = new RepositoryQuery(re, string.Format("SELECT c.Connector_ID AS CID, c.Connector_Type AS TYP, c.Stereotype AS ST FROM t_connector c WHERE EXISTS (SELECT 1 FROM t_diagramlinks l WHERE l.ConnectorID = c.Connector_ID AND l.DiagramID = {0})", diagram.DiagramID));
            foreach (EA.DiagramLink link in diagram.DiagramLinks)
            {
                string stereo = query.GetValue("CID", link.ConnectorID.ToString(), "ST");
                if (stereo == "")
                {
                    stereo = query.GetValue("CID", link.ConnectorID.ToString(), "TYP");
                }
                // 対象外でなく、ルーティング値=TREEが指定され、非表示でないものを対象とする。
                if (StyleRules.HasContent(stereo) && StyleRules.IsTreeStyle(link.Style) && !link.IsHidden)
                {
                    var edge = new Edge(link, layout);
                    // Each ConnectorID may appear once; Dictionary.Add throws ArgumentException on
                    // a repeat.
                    connectors.Add(link.ConnectorID, edge);
                    sources.Add(link.ConnectorID, edge.SourceId);
                    targets.Add(link.ConnectorID, edge.TargetId);
                }
            }
        }

        public void RefreshAll()
        {
            foreach (Edge edge in connectors.Values)
            {
                edge.Commit();
            }
        }
        /// <summary>
        /// Scans every connector on each call; DUIDs are compared as exact strings.
        /// </summary>
        public IEnumerable<Edge> GetConnectorsBySource(string id)
        {
            foreach (var pair in sources)
            {
                if (pair.Value == id)
                {
                    yield return connectors[pair.Key];
                }
            }
        }
        public IEnumerable<Edge> GetConnectorsByTarget(string id)
        {
            foreach (var pair in targets)
            {
                if (pair.Value == id)
                {
                    yield return connectors[pair.Key];
                }
            }
        }
        public void Clear()
        {
            connectors.Clear();
            sources.Clear();
            targets.Clear();
        }
    }
    /// <summary>
    /// Runs one SQL query through the EA repository and answers column lookups from the returned
    /// XML.
    /// </summary>
    sealed class RepositoryQuery
    {
        private readonly XmlNode data;
        public RepositoryQuery(EA.Repository re, string qry)
        {
            // An empty query leaves data null, so HasData is false and GetValue returns "" for
            // everything.
            if (qry == "")
            {
                return;
            }
            if (re.RepositoryType() != "JET")
            {
                // For non-JET databases the Access wildcards * and ? become % and _, and &
                // concatenation becomes ||, at every occurrence in the query text.
                qry = qry.Replace("*", "%").Replace("?", "_").Replace("&", "||");
            }
            string dataSet = re.SQLQuery(qry);
            // A result without a <Data> element leaves data null, with the same effect as an empty
            // query.
            if (!dataSet.Contains("<Data>"))
            {
                return;
            }
            var doc = new XmlDocument();
            doc.LoadXml(dataSet);
            // Keeps only the Data element; its Row children hold one result row each, with one
            // child element per column alias.
            data = doc["EADATA"]["Dataset_0"]["Data"];
        }

        public bool HasData()
        {
            if (data == null)
            {
                return false;
            }
            if (data.ChildNodes.Count == 0)
            {
                return false;
            }
            // A Data element with rows but no text at all also counts as empty.
            if (data.InnerText == "")
            {
                return false;
            }
            return true;
        }

        public string GetValue(string keyColumn, string keyValue, string column)
        {
            if (!HasData())
            {
                return ("");
            }
            // The absolute XPath is resolved from the document root and returns the first column
            // element whose sibling key column equals keyValue, e.g. ST of the row whose OID is
            // "42".
            var node = data.SelectSingleNode($"/EADATA/Dataset_0/Data/Row/{column}[../{keyColumn}='{keyValue}']");
            if (node == null)
            {
                // A missing row or column yields "", the same as an empty value, so callers cannot
                // tell them apart.
                return ("");
            }
            return node.InnerText;
        }
    }

    /// <summary>
    /// コネクタのコンテナ
    /// </summary>
    sealed class OrderedConnectorMap : IEnumerable<Edge>
    {
        /// <summary>
        /// SortedDictionary keeps edges in ascending key order for enumeration.
        /// </summary>
        private readonly SortedDictionary<int, Edge> map = new SortedDictionary<int, Edge>();

        public void AddUnique(int key, Edge edge)
        {
            // Example: with keys 3 and 4 present, adding key 3 stores the edge under 5.
            while (map.ContainsKey(key))
            {
                ++key;
            }
            map.Add(key, edge);
        }

        public IEnumerator<Edge> GetEnumerator()
        {
            foreach (var edge in map.Values)
            {
                yield return edge;
            }
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
