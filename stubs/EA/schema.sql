-- Stand-in for Enterprise Architect's automation interface, which is not available here:
-- the tables of an EA model file (EA's .qea files are SQLite files with these t_* tables),
-- with only the columns that the add-in's SQL and the stand-in use.
CREATE TABLE t_package (Package_ID INTEGER PRIMARY KEY, Name TEXT, Parent_ID INTEGER DEFAULT 0, ea_guid TEXT);
CREATE TABLE t_object (Object_ID INTEGER PRIMARY KEY, Object_Type TEXT, Name TEXT, Alias TEXT, Note TEXT,
  Stereotype TEXT, Package_ID INTEGER DEFAULT 0, ParentID INTEGER DEFAULT 0, Classifier INTEGER DEFAULT 0,
  NType INTEGER DEFAULT 0, PDATA1 TEXT, StyleEx TEXT, ea_guid TEXT);
CREATE TABLE t_diagram (Diagram_ID INTEGER PRIMARY KEY, Package_ID INTEGER, Name TEXT, Diagram_Type TEXT,
  StyleEx TEXT, PDATA TEXT, Swimlanes TEXT, HighlightImports INTEGER DEFAULT 0, ea_guid TEXT);
CREATE TABLE t_diagramobjects (Instance_ID INTEGER PRIMARY KEY, Diagram_ID INTEGER, Object_ID INTEGER,
  RectTop INTEGER DEFAULT 0, RectLeft INTEGER DEFAULT 0, RectRight INTEGER DEFAULT 0, RectBottom INTEGER DEFAULT 0,
  Sequence INTEGER DEFAULT 0, ObjectStyle TEXT);
CREATE TABLE t_diagramlinks (Instance_ID INTEGER PRIMARY KEY, DiagramID INTEGER, ConnectorID INTEGER,
  Geometry TEXT, Style TEXT, Hidden INTEGER DEFAULT 0, Path TEXT);
CREATE TABLE t_connector (Connector_ID INTEGER PRIMARY KEY, Name TEXT, Connector_Type TEXT, Stereotype TEXT,
  Start_Object_ID INTEGER, End_Object_ID INTEGER, ea_guid TEXT);
CREATE TABLE t_objectproperties (PropertyID INTEGER PRIMARY KEY, Object_ID INTEGER, Property TEXT, Value TEXT,
  Notes TEXT, ea_guid TEXT);
CREATE TABLE t_connectortag (PropertyID INTEGER PRIMARY KEY, ElementID INTEGER, Property TEXT, VALUE TEXT,
  NOTES TEXT, ea_guid TEXT);
CREATE TABLE t_xref (XrefID TEXT, Name TEXT, Type TEXT, Visibility TEXT, Namespace TEXT, Requirement TEXT,
  "Constraint" TEXT, Behavior TEXT, Partition TEXT, Description TEXT, Client TEXT, Supplier TEXT, Link TEXT);
CREATE TABLE t_requiretypes (Requirement TEXT, Description TEXT, Notes TEXT);
CREATE TABLE t_propertytypes (Property TEXT, Description TEXT, Notes TEXT);
