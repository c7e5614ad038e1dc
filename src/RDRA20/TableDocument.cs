/*
 * Holds a table as two XML documents: cell text as rows of column elements, and per-cell style as
 * cell elements keyed by row and col attributes. The first row is the header. Its cells become the
 * column names, and the first cell of each row becomes a row label; both are kept in lists beside
 * the XML. Rows and columns are copied from another TableDocument together with their style
 * children, except bgcolor, which ApplyBackgroundColors later sets from a template's first style
 * cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RDRA20
{
    class TableDocument
    {
       const string EmptyTableXml = "<customtable><table/></customtable>";
       const string EmptyFormatXml = "<dataformat><style><grid rows='0' columns='0'/><cells/></style></dataformat>";
       private readonly XmlDocument tableDocument = new XmlDocument();
       private readonly XmlDocument formatDocument = new XmlDocument();
       private readonly List<string> columnNames = new List<string>();
       private readonly List<string> rowLabels = new List<string>();
       private readonly List<List<string>> rowCache = new List<List<string>>();
       private readonly List<List<string>> columnCache = new List<List<string>>();
       
       /// <summary>
       /// Each row needs at least one cell, because its first cell is read as the label. The header
       /// row's label is included, so RowCount counts the header.
       /// </summary>
       public TableDocument(string tableXml = EmptyTableXml, string formatXml = EmptyFormatXml)
       {
          this.tableDocument.LoadXml(tableXml); 
          this.formatDocument.LoadXml(formatXml);

          this.rowCache.Add(new List<string>());
          this.columnCache.Add(new List<string>());

          bool headerRead = false;

          foreach(XmlNode row in this.tableDocument["customtable"]["table"].ChildNodes)
          {
             if(!headerRead)
             {
                foreach(XmlNode cell in row.ChildNodes)
                {
                   this.columnNames.Add(cell.InnerText);
                }
                headerRead = true;
             }
              
             this.rowLabels.Add(row.ChildNodes[0].InnerText);
          }
       }


       public string TableXml
       {
          get { return this.tableDocument.OuterXml; }
       }

       public string FormatXml
       {
          get
          {
             // Reading this property updates the grid attributes in place, so the returned text
             // carries the current counts.
             this.formatDocument["dataformat"]["style"]["grid"].SetAttribute("columns", ColumnCount.ToString());
             this.formatDocument["dataformat"]["style"]["grid"].SetAttribute("rows", RowCount.ToString());

             return this.formatDocument.OuterXml;
          }
       }



       public IEnumerable<string> EnumerateLabels()
       {
          foreach(string label in this.rowLabels)
          {
             yield return label;
          }
       }

       public string GetRowLabel(int index)
       {
          return this.rowLabels[index];
       }

       public string GetColumnName(int index)
       {
          return this.columnNames[index];
       }

       public int ColumnCount
       {
          get { return this.columnNames.Count(); }
       }

       public int RowCount
       {
          get { return this.rowLabels.Count(); }
       }

       public IEnumerable<string> EnumerateRowValues(int index)
       {
          XmlNode row = this.tableDocument["customtable"]["table"].ChildNodes[index];
          foreach(XmlNode cell in row)
          {
             yield return cell.InnerText;
          }
       }

       /// <summary>
       /// An out-of-range XmlNodeList index returns null, so a row shorter than index yields an
       /// empty string, and every row gives one value.
       /// </summary>
       public IEnumerable<string> EnumerateColumnValues(int index)
       {
          foreach(XmlNode row in this.tableDocument["customtable"]["table"])
          {
             if(row.ChildNodes[index] == null)
             {
                yield return "";
             }
             else
             {
                yield return row.ChildNodes[index].InnerText;
             }
          }
       }

       /// <summary>
       /// Copies row index of the other table as a new last row, with header, if given, replacing
       /// the first cell. Copying row 0 also adds every cell as a column name. The target style row
       /// is the current row count, which equals the new row's index because the row is appended
       /// only after the loop: with three rows, the styles go to row 3.
       /// </summary>
       public void AppendRow(TableDocument table, int index, string header = "")
       {
          XmlNode newRow = this.tableDocument.CreateElement("row");
          int position = 0;
          foreach(string value in table.EnumerateRowValues(index))
          {
             string text = value;
             XmlNode column = this.tableDocument.CreateElement("column");
             if(position == 0 && header != "")
             {
                text = header;
             }

             column.InnerText = text;
             newRow.AppendChild(column);

             if(position == 0)
             {
                this.rowLabels.Add(text);
             }

             if(index == 0)
             {
                this.columnNames.Add(text);
             }


             XmlElement targetCell = GetStyleCell(this.tableDocument["customtable"]["table"].ChildNodes.Count, position);
             // Reading the source style cell creates an empty one in the source table if it has
             // none.
             XmlNode sourceCell = table.GetStyleCell(index, position);
             AddChildNodes(sourceCell, targetCell);

             position++;
          }
          this.tableDocument["customtable"]["table"].AppendChild(newRow);
       }

       /// <summary>
       /// Copies each style child by name and text only, dropping attributes and skipping bgcolor.
       /// </summary>
       private void AddChildNodes( XmlNode child, XmlNode target)
       {
          foreach(XmlNode node in child)
          {
             if(node.Name != "bgcolor")
             {
                XmlNode copy = this.formatDocument.CreateElement(node.Name);
                copy.InnerText = node.InnerText;
                target.AppendChild(copy);
             }
          }
       }

       /// <summary>
       /// Copies column index of the other table as a new last cell of each row, creating any rows
       /// this table lacks. The first value becomes the column name, and when column 0 is copied,
       /// every value also becomes a row label.
       /// </summary>
       public void AppendColumn(TableDocument table, int index, string header = "")
       {
          int position = 0;
          foreach(string value in table.EnumerateColumnValues(index))
          {
             string text = value;
             XmlNode row = tableDocument["customtable"]["table"].ChildNodes[position];
             if(row == null)
             { 
                row = tableDocument.CreateElement("row");
                tableDocument["customtable"]["table"].AppendChild(row);
             }

             XmlNode column = tableDocument.CreateElement("column");
             if(position == 0 && header != "") { text = header; }

             column.InnerText = text;
             row.AppendChild(column);

             if(index == 0)
             {
                rowLabels.Add(text);
             }
             if(position == 0)
             {
                columnNames.Add(text);
             }

             // The new cell's column is the row's last index after the append, so rows of
             // different lengths get different style columns.
             XmlElement targetCell = GetStyleCell(position, row.ChildNodes.Count - 1);
             XmlNode sourceCell = table.GetStyleCell(position, index);
             AddChildNodes(sourceCell, targetCell);

             position++;
          }
       }

       /// <summary>
       /// Searches linearly, matching row and col attributes as strings. A missing cell is created
       /// and appended, so the result is never null, and a lookup can grow the format document.
       /// </summary>
       public XmlElement GetStyleCell(int row, int col)
       {
          foreach(XmlElement cell in this.formatDocument["dataformat"]["style"]["cells"])
          {
             if (cell.GetAttribute("row") != row.ToString()) { continue; }
             if (cell.GetAttribute("col") != col.ToString()) { continue; }

             return cell;
          }

          XmlElement newCell = this.formatDocument.CreateElement("cell");
          newCell.SetAttribute("row", row.ToString());
          newCell.SetAttribute("col", col.ToString());
          this.formatDocument["dataformat"]["style"]["cells"].AppendChild(newCell);

          return newCell;
       }

       /// <summary>
       /// Appends a one-cell row labelled header and styles it from the template's cell (1,0). The
       /// style row index relies on rowLabels holding one entry per row.
       /// </summary>
       public void AddLabeledRow(string header, TableDocument table)
       {
          this.rowLabels.Add(header);

          XmlNode row = this.tableDocument.CreateElement("row");
          XmlNode column = this.tableDocument.CreateElement("column");
          column.InnerText = header;
          row.AppendChild(column);
          this.tableDocument["customtable"]["table"].AppendChild(row);

          XmlElement targetCell = GetStyleCell(this.rowLabels.Count - 1, 0);
          XmlNode sourceCell = table.GetStyleCell(1, 0);
          AddChildNodes(sourceCell, targetCell);

       }

       /// <summary>
       /// Adds header to the first row only and styles it from the template's cell (0,1); the table
       /// needs at least one row.
       /// </summary>
       public void AddLabeledColumn(string header, TableDocument table)
       {
          this.columnNames.Add(header);

          XmlNode row = this.tableDocument["customtable"]["table"].ChildNodes[0];
          XmlNode column = this.tableDocument.CreateElement("column");
          column.InnerText = header;
          row.AppendChild(column);

          XmlElement targetCell = GetStyleCell(0, this.columnNames.Count - 1);
          XmlNode sourceCell = table.GetStyleCell(0, 1);
          AddChildNodes(sourceCell, targetCell);
       }

       /// <summary>
       /// Takes the header, odd-row and even-row colours from the template's cells (0,0), (1,0) and
       /// (2,0). A missing even colour falls back to the odd one, and a one-column table uses the
       /// header colour for even rows. So row 0 gets row1, rows 1 and 3 get row2, and rows 2 and 4
       /// get row3; missing colours are written as empty bgcolor elements.
       /// </summary>
       public void ApplyBackgroundColors(TableDocument table = null)
       {
          if (table == null) { table = this; }

          string row1 = "";
          string row2 = "";
          string row3 = "";

          XmlElement ele;
          ele = table.GetStyleCell(0, 0);
          if (ele == null) { return; }

          if (ele["bgcolor"] != null) { row1 = ele["bgcolor"].InnerText; }

          ele = table.GetStyleCell(1, 0);
          if (ele != null && ele["bgcolor"] != null) { row2 = ele["bgcolor"].InnerText; }

          ele = table.GetStyleCell(2, 0);
          if (ele != null && ele["bgcolor"] != null) { row3 = ele["bgcolor"].InnerText; }
          if (row3 == "") { row3 = row2; }

          if (ColumnCount == 1) { row3 = row1; }

          for (int row = 0; row < RowCount; row++)
          {
             for (int column = 0; column < ColumnCount; column++)
             {
                XmlElement cell = GetStyleCell(row, column);
                // Iterating backwards keeps each removal from shifting nodes not yet visited, so
                // every old bgcolor is removed before the new one is added.
                for (int ct = cell.ChildNodes.Count - 1; ct >= 0; ct--)
                {
                   XmlNode ck = cell.ChildNodes[ct];
                   if (ck.Name == "bgcolor") { cell.RemoveChild(ck); }
                }

                XmlNode color = this.formatDocument.CreateElement("bgcolor");
                if (row == 0)
                {
                   color.InnerText = row1;
                }
                else if (row % 2 == 1)
                {
                   color.InnerText = row2;
                }
                else
                {
                   color.InnerText = row3;
                }

                cell.AppendChild(color);
             }
          }
       }
    }
}
