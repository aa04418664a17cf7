// Stand-in for the maker's base library CommonLang (CommonLang.XCSV); see README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace CommonLang.XCSV
{
    /// <summary>
    /// Reads CSV text (comma separated, fields may be quoted with "" for a quote) into objects:
    /// the row headRow names the fields, each later non-empty row fills one object, and columns
    /// before firstColumn are skipped.
    /// </summary>
    public static class CsvParser
    {
        public static List<T> LoadCSVObjectList<T>(string text, int headRow, int firstColumn) where T : new()
        {
            List<T> list = new List<T>();
            if (text == null)
            {
                return list;
            }
            List<List<string>> rows = ReadRows(text);
            if (rows.Count <= headRow)
            {
                return list;
            }
            List<string> head = rows[headRow];
            FieldInfo[] fields = new FieldInfo[head.Count];
            for (int c = firstColumn; c < head.Count; c++)
            {
                fields[c] = typeof(T).GetField(head[c].Trim(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
            }
            for (int r = headRow + 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                if (row.Count == 1 && row[0].Trim().Length == 0)
                {
                    continue;
                }
                object item = new T();
                for (int c = firstColumn; c < row.Count && c < fields.Length; c++)
                {
                    string value = row[c].Trim();
                    if (fields[c] != null && value.Length > 0)
                    {
                        fields[c].SetValue(item, ToValue(value, fields[c].FieldType));
                    }
                }
                list.Add((T)item);
            }
            return list;
        }

        private static object ToValue(string value, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, value, true);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static List<List<string>> ReadRows(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch != '"')
                    {
                        field.Append(ch);
                    }
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (ch == '"')
                {
                    quoted = true;
                }
                else if (ch == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (ch == '\n' || ch == '\r')
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                {
                    field.Append(ch);
                }
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
