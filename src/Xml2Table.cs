using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Reads a table saved as an XML spreadsheet (Workbook / Worksheet / Table / Row / Cell / Data)
/// into rows of cell strings. Only the first worksheet is read; a cell's ss:Index skips the columns
/// before it, which are filled with empty strings; an empty row stays as an empty list.
/// </summary>
public static class Xml2Table
{
    public class XmlData
    {
        public List<List<string>> data = new List<List<string>>();
    }

    public static XmlData LoadXmlFromAsset(TextAsset asset)
    {
        return LoadXmlFromString(asset.text);
    }

    public static XmlData LoadXmlFromString(string content)
    {
        var doc = new XmlDocument();
        doc.LoadXml(content);

        var result = new XmlData();
        XmlNode table = FirstByName(doc.DocumentElement, "Table");
        if (table == null)
            return result;

        foreach (XmlNode row in table.ChildNodes)
        {
            if (row.LocalName != "Row")
                continue;
            var cells = new List<string>();
            foreach (XmlNode cell in row.ChildNodes)
            {
                if (cell.LocalName != "Cell")
                    continue;
                string index = AttributeByName(cell, "Index");
                if (index != null)
                {
                    while (cells.Count < int.Parse(index) - 1)
                        cells.Add(string.Empty);
                }
                XmlNode cellData = FirstByName(cell, "Data");
                cells.Add(cellData != null ? cellData.InnerText : string.Empty);
            }
            result.data.Add(cells);
        }
        return result;
    }

    static XmlNode FirstByName(XmlNode node, string localName)
    {
        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.LocalName == localName)
                return child;
            XmlNode found = FirstByName(child, localName);
            if (found != null)
                return found;
        }
        return null;
    }

    static string AttributeByName(XmlNode node, string localName)
    {
        foreach (XmlAttribute attribute in node.Attributes)
        {
            if (attribute.LocalName == localName)
                return attribute.Value;
        }
        return null;
    }
}
