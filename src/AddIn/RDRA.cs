/*
 * Wraps EA automation objects so the add-in can work with RDRA20 model elements, connectors and
 * raw query results through a small API. ElementWrapper.FromElement picks between a plain wrapper
 * and CustomTableElement, which rewrites an element into a custom table and fills its data tags.
 * ElementWrapper can find, reuse or create an element's composite diagram through PackageIndex and
 * the repository. ConnectorWrapper edits the name and line style of RDRA20 connectors in a dialog.
 * QueryResult runs SQL against the repository and exposes the rows of its XML reply. All of these
 * reach the model through the shared AddinContext.Repository.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RDRA20 {
    #region ElementWrapper class

    class ElementWrapper {

        #region Property

        // Factory
        protected readonly EA.Element element;
        /// <summary>
        /// Always builds a CustomTableElement first and keeps it only when its effective stereotype
        /// is one of the three condition kinds; any other element gets a plain ElementWrapper.
        /// </summary>
        public static ElementWrapper FromElement( EA.Element _elm )
        {
            var ret = new CustomTableElement( _elm );
            if( ret.IsConditionKind() ) {
                return ret;
            }
            return new ElementWrapper( _elm );
        }

        public static ElementWrapper FromId( int elm_id )
        {
            // Zero is treated as "no element" and gives null without asking the repository.
            if( 0 == elm_id ) {
                return null;
            }
            return FromElement( AddinContext.Repository.GetElementByID( elm_id ) );
        }
        /// <summary>
        /// 自身のステレオタイプ
        /// </summary>
        private string stereo_type = "";

        protected ElementWrapper( EA.Element _elm )
        {
            this.element = _elm;
        }
        #endregion
        #region method
        public string Stereotype
        {
            get {
                return element.Stereotype;
            }
        }
        public int ElementId
        {
            get {
                return element.ElementID;
            }
        }
        /// <summary>
        /// RDRA要素かチェック
        /// </summary>
        /// <returns></returns>
        public bool IsModelElement()
        {
            // Returns true when the element is null-free and either a StateNode named exactly
            // "開始と終了" or "終了", or its fully qualified stereotype contains "RDRA20".
            if( null == this.element ) {
                //空要素
                return false;
            }
            if( "StateNode" == this.element.Type ) {
                if( this.element.Name == "開始と終了" ||
                    this.element.Name == "終了" ) {
                    return true;
                }
            }
            return this.element.FQStereotype.Contains( "RDRA20" );
        }
        /// <summary>
        /// 開始または終了のデータ構造か
        /// </summary>
        /// <returns></returns>
        private bool IsStartEnd()
        {
            // Matches on substrings, so a name such as "開始と終了" passes on the first check.
            if( this.element.Name.Contains( "開始" ) ) {
                return true;
            }
            if( this.element.Name.Contains( "終了" ) ) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 自身のステレオタイプを返す
        /// </summary>
        /// <returns></returns>
        public string GetLabel()
        {
            // The empty string marks "not yet computed", so a stereotype that maps to "" is looked
            // up again on every call.
            if( "" != this.stereo_type ) {
                return this.stereo_type;
            }
            this.stereo_type = StereotypeActions.GetDiagramTypeForStereotype( this.element.Stereotype );
            return this.stereo_type;
        }
        /// <summary>
        /// 詳細が設定されているか
        /// </summary>
        /// <returns></returns>
        public bool IsCompositeElement()
        {
            // Both a linked diagram and the IsComposite flag are needed; either one alone gives
            // false.
            if( null == this.element.CompositeDiagram ) { return false; }
            return this.element.IsComposite;
        }
        /// <summary>
        /// この要素が保有する詳細図を返す
        /// </summary>
        /// <returns></returns>
        public DiagramWrapper GetOrCreateCompositeDiagram()
        {
            // Reuses the linked diagram if there is one; otherwise it needs a non-empty label and
            // a package registered for that label in PackageIndex, where a package id of 0 means
            // none was found.
            if( this.IsCompositeElement() ) {
                return new DiagramWrapper( this.element.CompositeDiagram );
            }
            var ste = this.GetLabel();
            if( "" == ste ) {
                return null;
            }
            var pkg_id = PackageIndex.GetInstance().GetPackageId( ste );
            if( 0 == pkg_id ) {
                // 指定パッケージが見つからない
                return null;
            }
            EA.Package pkg = AddinContext.Repository.GetPackageByID( pkg_id );
            if( null == pkg ) {
                return null;
            }
            // Only a child package whose name equals the element name and that holds exactly one
            // diagram is reused and linked; if none matches, a new child package and diagram are
            // created under pkg.
            foreach( EA.Package _pkg in pkg.Packages ) {
                if( ( _pkg.Name == this.element.Name ) && ( 1 == _pkg.Diagrams.Count ) ) {
                    EA.Diagram dgm = _pkg.Diagrams.GetAt( 0 );
                    SetComposite( dgm.DiagramGUID );
                    return new DiagramWrapper( dgm );
                }
            }
            return NewCompositeDiagram( pkg );
        }
        /// <summary>
        /// 図に対して、詳細図情報を登録する
        /// </summary>
        /// <param name="dgm_guid"></param>
        private void SetComposite( string dgm_guid )
        {
            // Clears the composite flag and saves it before linking the diagram by GUID, then
            // saves again; the two Update calls write each change to the repository.
            this.element.IsComposite = false;
            this.element.Update();
            this.element.SetCompositeDiagram( dgm_guid );
            this.element.Update();
        }
        /// <summary>
        /// パッケージに対して、指定した名前の図がない場合、新規図作成する
        /// </summary>
        /// <param name="pkg"></param>
        /// <returns></returns>
        private DiagramWrapper NewCompositeDiagram( EA.Package pkg )
        {
            EA.Package newpkg = pkg.Packages.AddNew( this.element.Name, "" );
            // The new package is saved before diagrams are added to its Diagrams collection.
            newpkg.Update();
            DiagramWrapper dgm = DiagramWrapper.CreateDiagram(newpkg.Diagrams, this.element.Name, this.GetLabel() );
            if( null == dgm ) {
                // 詳細図作成失敗
                return null;
            }
            // Links the new diagram to the element before the diagram itself is saved.
            this.SetComposite( dgm.DiagramGuid );
            dgm.SaveDiagram();
            return dgm;
        }
        /// <summary>
        /// クラスの「開始と終了」または「終了」を「コネクタの始点、終点」に変更する
        /// </summary>
        public bool ClearStartEndName()
        {
            // Names containing neither "開始" nor "終了" are left untouched and give false.
            if( !this.IsStartEnd() ) {
                // フラグ型でなければ何もしない
                return false;
            }
            // An element that already has a stereotype only loses its name.
            if( "" != this.element.Stereotype ) {
                this.element.Name = "";
                this.element.Update();
                return true;
            }
            string new_stereo = "";
            // Only Subtype 4 and 100 are handled, becoming "終了" and "開始と終了"; any other subtype
            // leaves the element unchanged and returns false.
            switch( this.element.Subtype ) {
            case 4: new_stereo = "終了"; break;
            case 100: new_stereo = "開始と終了"; break;
            }
            if( "" == new_stereo ) {
                return false;
            }

            // Writes straight to t_object, blanking the name and setting the stereotype, then adds
            // two t_xref rows keyed by the element GUID: one registering the stereotype under
            // RDRA20, one setting the _HideUmlLinks custom property to True.
            AddinContext.Repository.Execute( string.Format(
                "UPDATE t_object Set Name = '', Stereotype = '{0}' WHERE Object_ID = {1}", new_stereo, this.element.ElementID ) );
            AddinContext.Repository.Execute( string.Format(
                "INSERT INTO t_xref Values ('{0}', 'Stereotypes', 'element property', 'Public', NULL, NULL, NULL, NULL, 0, '@STEREO;Name={1}; FQName=RDRA20::{2}; @ENDSTEREO;', '{3}', '<none>', NULL)",
                Guid.NewGuid(), new_stereo, new_stereo, this.element.ElementGUID ) );
            AddinContext.Repository.Execute( string.Format(
                "INSERT INTO t_xref Values ('{0}', 'CustomProperties', 'element property', 'Public', NULL, NULL, NULL, NULL, 0, '@PROP=@NAME=_HideUmlLinks@ENDNAME;@TYPE=string@ENDTYPE;@VALU=True@ENDVALU;@PRMT=@ENDPRMT;@ENDPROP;', '{1}', '<none>', NULL)",
                Guid.NewGuid(), this.element.ElementGUID ) );
            return true;
        }
        /// <summary>
        /// タグ付き値を設定する
        /// </summary>
        /// <param name="tag_name"></param>
        /// <param name="notes"></param>
        public void SetTaggedValue( string tag_name, string notes )
        {
            // Element tags are read and written through Notes, not Value; a tag that does not
            // exist is skipped silently, so nothing is created here.
            var tagged = this.element.TaggedValues.GetByName( tag_name );
            if( null == tagged ) {
                return;
            }
            tagged.Notes = notes;
            tagged.Update();
        }
        /// <summary>
        /// タグ付き値を取得する
        /// </summary>
        /// <param name="tag_name"></param>
        /// <returns></returns>
        public string GetTaggedValue( string tag_name )
        {
            // A missing tag gives the empty string rather than null.
            var tagged = this.element.TaggedValues.GetByName( tag_name );
            if( null == tagged ) {
                return "";
            }
            return tagged.Notes;
        }
        #endregion
    }
    #endregion
    #region CustomTableElement class

    /// <summary>
    /// A wrapper that can turn an element into an EA custom table whose kind is one of "条件",
    /// "名前づけられた式" or "バリエーション".
    /// </summary>
    class CustomTableElement : ElementWrapper {
        /// <summary>
        /// 自身のデータ構造ステレオタイプ [ 文字列 | 直定義の表 | 名前づけられた式 | 条件 | バリエーション ]
        /// </summary>
        private readonly string stereo_type = "";

        public CustomTableElement( EA.Element _elm ) : base( _elm )
        {
            // The stereotype is captured once at construction and is not refreshed when
            // ConvertToCustomTable later changes the element.
            stereo_type = _elm.Stereotype;
        }
        /// <summary>
        /// データ構造の名称を返す
        /// </summary>
        public string EffectiveStereotype
        {
            get {
                // An "エイリアス" entry in StereotypeEx always gives "". Otherwise a stereotype without
                // "custom table" is returned as it is. For a custom table, StereotypeEx is checked
                // for "条件", then "バリエーション", then "名前づけられた式". Example: Stereotype "EAUML::custom
                // table" with StereotypeEx "EAUML::custom table,RDRA20::条件" gives "条件".
                if( this.element.StereotypeEx.Contains( "エイリアス" ) ) { return ""; }
                if( !this.stereo_type.Contains( "custom table" ) ) { return stereo_type; }
                if( this.element.StereotypeEx.Contains( "条件" ) ) { return "条件"; }
                if( this.element.StereotypeEx.Contains( "バリエーション" ) ) { return "バリエーション"; }
                if( this.element.StereotypeEx.Contains( "名前づけられた式" ) ) { return "名前づけられた式"; }
                return "";
            }
        }
        /// <summary>
        /// 直定義の表かどうかを判定する
        /// </summary>
        /// <returns></returns>
        public bool IsConditionKind()
        {
            // FromElement relies on this to decide whether a CustomTableElement is returned.
            switch( this.EffectiveStereotype ) {
            case "条件":
            case "名前づけられた式":
            case "バリエーション":
                return true;
            }
            return false;
        }
        /// <summary>
        /// 種別に合わせた FQ を返す
        /// </summary>
        public string QualifiedStereotype
        {
            get {
                // An empty effective stereotype still yields "RDRA20::" with nothing after it.
                return "RDRA20::" + this.EffectiveStereotype;
            }
        }
        /// <summary>
        /// タグ付き値 dataFormat
        /// </summary>
        public string DataFormat
        {
            get {
                return GetTaggedValue( "dataFormat" );
            }
            set {
                // "default" is replaced by the resource text for the current kind; for any other
                // kind the literal "default" is stored.
                if( value == "default" ) {
                    switch( this.EffectiveStereotype ) {
                    case "名前づけられた式": value = Properties.Resources.FORMAT_CONDITION; break;
                    case "条件": value = Properties.Resources.FORMAT_CONDITION_DETAIL; break;
                    case "バリエーション": value = Properties.Resources.FORMAT_VARIATION; break;
                    }
                }
                SetTaggedValue( "dataFormat", value );
            }
        }
        /// <summary>
        /// タグ付き値 data
        /// </summary>
        public string Data
        {
            get {
                return GetTaggedValue( "data" );
            }
            set {
                // Same "default" substitution as DataFormat, using the DATA_ resources.
                if( value == "default" ) {
                    switch( this.EffectiveStereotype ) {
                    case "名前づけられた式": value = Properties.Resources.DATA_CONDITION; break;
                    case "条件": value = Properties.Resources.DATA_CONDITION_DETAIL; break;
                    case "バリエーション": value = Properties.Resources.DATA_VARIATION; break;
                    }
                }
                SetTaggedValue( "data", value );
            }
        }
        /// <summary>
        /// 直定義の表へ変更
        /// </summary>
        public bool ConvertToCustomTable()
        {
            // The right-hand side reads the old StereotypeEx and the stereotype captured at
            // construction before the assignment. Example: an element with stereotype "条件" gets
            // StereotypeEx "EAUML::custom table,RDRA20::条件", and afterwards EffectiveStereotype
            // still returns "条件".
            element.Stereotype = "EAUML::custom table";
            element.StereotypeEx = "EAUML::custom table," + this.QualifiedStereotype;
            element.Update();
            // The tag collection is refreshed after the update so the Data and DataFormat setters
            // look up the current set of tags; a tag not found there is skipped.
            element.TaggedValues.Refresh();
            this.Data = "default";
            this.DataFormat = "default";
            // Tells EA that the element changed; the method returns false even on success.
            AddinContext.Repository.AdviseElementChange( this.ElementId );
            return false;
        }
    }
    #endregion
    #region ConnectorWrapper class
    class ConnectorWrapper {
        /// <summary>
        /// カレントコネクタの情報
        /// </summary>
        private readonly EA.Connector con;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="context"></param>
        public ConnectorWrapper( EA.EAContext context )
        {
            // For a connector without one of the three RDRA20 stereotypes, con stays null;
            // EditConnector checks for that, but stereo_type, line_style and the tag helpers
            // assume con is set.
            if( !context.HasStereotype( "RDRA20::関係" ) &&
                !context.HasStereotype( "RDRA20::フロー" ) &&
                !context.HasStereotype( "RDRA20::遷移" ) ) { return; }
            this.con = AddinContext.Repository.GetConnectorByGuid( context.ElementGUID );
        }
        /// <summary>
        /// ステレオタイプ
        /// </summary>
        private string stereo_type
        {
            get {
                return this.con.Stereotype;
            }
        }
        /// <summary>
        /// 線のスタイル
        /// </summary>
        private string line_style
        {
            get {
                // An absent tag, "orthogonalS" or any unknown value shows as "直交".
                switch( TaggedValue( "_linestyle" ) ) {
                case "orthogonalR": return "直交(角丸)";
                case "custom": return "カスタム";
                case "direct": return "直線";
                case "bezier": return "ベジエ";
                }
                return "直交";
            }
            set {
                string rel_type = "";
                // Any label not in the list, including "直交", is stored as "orthogonalS", so "直交"
                // round-trips through the getter and setter.
                switch( value ) {
                case "直交(角丸)": rel_type = "orthogonalR"; break;
                case "カスタム": rel_type = "custom"; break;
                case "直線": rel_type = "direct"; break;
                case "ベジエ": rel_type = "bezier"; break;
                default: rel_type = "orthogonalS"; break;
                }
                SetTaggedValue( "_linestyle", rel_type );
            }
        }
        /// <summary>
        /// コネクタのプロパティを表示する
        /// </summary>
        /// <returns></returns>
        public bool EditConnector()
        {
            // Returns false only for a connector that is not RDRA20; a cancelled dialog and a
            // saved edit both give true.
            if( null == this.con ) {
                //関連でない
                return false;
            }
            ConnectorEditDialog frm = new ConnectorEditDialog {
                Text = this.stereo_type + " : " + con.Name
            };
            frm.textName.Text = this.con.Name;
            frm.comboLineType.Text = this.line_style;
            if( frm.ShowDialog() == DialogResult.Cancel ) {
                return true;
            }
            // The line style goes through a tag, which is written only if the tag exists and its
            // value changed; the name is updated only when it differs.
            this.line_style = frm.comboLineType.Text;
            if( this.con.Name != frm.textName.Text ) {
                this.con.Name = frm.textName.Text;
                this.con.Update();
            }
            // Tells EA the connector changed even when nothing was modified.
            AddinContext.Repository.AdviseConnectorChange( this.con.ConnectorID );
            return true;
        }
        /// <summary>
        /// コネクタタグ付き値を取得する
        /// </summary>
        /// <param name="tag_name"></param>
        /// <returns></returns>
        private string TaggedValue( string tag_name )
        {
            // Connector tags use Value, unlike the element tags above, which use Notes.
            var tagged = this.con.TaggedValues.GetByName( tag_name );
            if( null == tagged ) {
                return "";
            }
            return tagged.Value;
        }
        /// <summary>
        /// コネクタタグ付き値を設定する
        /// </summary>
        /// <param name="tag_name"></param>
        /// <param name="tag_value"></param>
        private void SetTaggedValue( string tag_name, string tag_value )
        {
            var tagged = this.con.TaggedValues.GetByName( tag_name );
            if( null == tagged ) {
                return;
            }
            // Skips the repository write when the value is unchanged.
            if( tagged.Value == tag_value ) {
                return;
            }
            tagged.Value = tag_value;
            tagged.Update();
        }
    }
    #endregion
    #region QueryResult class
    /// <summary>
    /// Holds the Data node of an SQLQuery reply; it stays null for empty SQL or a reply without
    /// data, and every accessor treats null as "no rows".
    /// </summary>
    class QueryResult {
        /// <summary>
        /// 取得結果
        /// </summary>
        private readonly System.Xml.XmlNode docElements;
        /// <summary>
        /// コンストラクタ
        /// SQL文に対するCROSSTABの代替品
        /// </summary>
        /// <param name="sql"></param>
        public QueryResult( string sql )
        {
            if( "" == sql ) { return; }
            string db_type = AddinContext.Repository.RepositoryType();
            // On repositories other than JET, Access-style syntax is rewritten in the whole SQL
            // text: "*" to "%", "?" to "_", "&" to "||". Example: "Name LIKE 'A*'" becomes "Name
            // LIKE 'A%'".
            if( db_type != "JET" ) {
                sql = sql.Replace( "*", "%" );
                sql = sql.Replace( "?", "_" );
                sql = sql.Replace( "&", "||" );
            }
            var xml = AddinContext.Repository.SQLQuery( sql );
            // A reply without a "<Data>" tag leaves docElements null instead of being parsed.
            if( !xml.Contains( "<Data>" ) ) { return; }
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml( xml );
            // Rows are the child nodes of EADATA/Dataset_0/Data.
            this.docElements = doc[ "EADATA" ][ "Dataset_0" ][ "Data" ];
        }
        /// <summary>
        /// データがあるかどうか
        /// </summary>
        /// <returns></returns>
        public bool HasData()
        {
            if( null == this.docElements ) { return false; }
            // Rows whose combined text is empty also count as no data.
            if( 0 == this.docElements.ChildNodes.Count ) { return false; }
            if( "" == this.docElements.InnerText ) { return false; }
            return true;
        }
        /// <summary>
        /// 取得結果を返すInterator
        /// </summary>
        /// <returns></returns>
        public IEnumerable<System.Xml.XmlNode> GetNodes()
        {
            // Yields nothing when there was no result; the rows are produced lazily as the caller
            // iterates.
            if( null == this.docElements ) { yield break; }

            foreach( System.Xml.XmlNode node in this.docElements.ChildNodes ) {
                yield return node;
            }
        }
        /// <summary>
        /// 取得結果を返すInterator
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetTexts()
        {
            // Yields the InnerText of each row, which joins the text of all its columns.
            if( null == this.docElements ) { yield break; }

            foreach( System.Xml.XmlNode node in this.docElements.ChildNodes ) {
                yield return node.InnerText;
            }
        }
        /// <summary>
        /// 取得結果の最初の要素
        /// </summary>
        /// <returns></returns>
        public string GetFirstValue()
        {
            // Gives "" without data; otherwise the InnerText of the first row, which is the single
            // value when the query selects one column.
            if( !HasData() ) { return ""; }
            return this.docElements.FirstChild.InnerText;
        }
    }
    #endregion
}
