/*
 * Read picks its reader by extension. CSV text goes through ReadCsv and workbooks through
 * ExcelDataReader, one result set per sheet; both end in Table, which takes headers from the first
 * row and infers column types. Write also chooses its format by extension and formats cells
 * through Text, so CSV and HTML share one invariant text form. CanRead and Read each hold the list
 * of extensions, so a new format needs both.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using ExcelDataReader;

namespace Cymevio.Common.IO
{
    // Reads data files into a DataSet (a CSV file: one table; a workbook: one per sheet; XML: the DataSet's tables)
    // and writes a table as CSV, HTML or XML (with its schema).
    public static class DataFile
    {
        public static bool CanRead(string path)
        {
            // A null path has no extension and gives false; the comparison is lowercased, so
            // ".XLSX" passes.
            return ".csv .xml .xsd .xls .xlsx .xlsb .xlsm".Split(' ').Contains(Path.GetExtension(path ?? "").ToLowerInvariant());
        }

        public static DataSet Read(string path)
        {
            var ds = new DataSet();
            string ext = Path.GetExtension(path).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(path);
            // The file name without its extension names the table: "sales.csv" gives a table
            // "sales".
            if (ext == ".csv") ds.Tables.Add(ReadCsv(File.ReadAllText(path), name));
            else if (ext == ".xml") ds.ReadXml(path);
            else if (ext == ".xsd")
            {
                // The schema, with the data of the .xml file beside it when there is one.
                ds.ReadXmlSchema(path);
                // IgnoreSchema reads only the data from the .xml, keeping the schema already read
                // from the .xsd.
                if (File.Exists(Path.ChangeExtension(path, ".xml"))) ds.ReadXml(Path.ChangeExtension(path, ".xml"), XmlReadMode.IgnoreSchema);
            }
            else if (CanRead(path))
                using (var s = File.OpenRead(path))
                using (var r = ExcelReaderFactory.CreateReader(s))
                    do
                    {
                        // Rows of one sheet, kept as raw cell values; the sheet name becomes the
                        // table name.
                        var rows = new List<object[]>();
                        while (r.Read()) rows.Add(Enumerable.Range(0, r.FieldCount).Select(r.GetValue).ToArray());
                        ds.Tables.Add(Table(r.Name, rows));
                    } while (r.NextResult());
            else throw new NotSupportedException("There is no reader for " + ext + " files.");
            return ds;
        }

        // RFC 4180: fields in double quotes may hold the delimiter, "" and line breaks. The delimiter is the one of , ; tab
        // the first line holds most of.
        public static DataTable ReadCsv(string text, string name)
        {
            // Only the first line decides the delimiter. Ties go to the earlier of , ; tab, so a
            // first line without any of them splits on commas. "a;b,c;d" holds two semicolons and
            // one comma, so it splits on ';'.
            string first = text.Split('\n')[0];
            char d = new[] { ',', ';', '\t' }.OrderByDescending(c => first.Count(x => x == c)).First();
            var rows = new List<object[]>();
            var row = new List<object>();
            var f = new StringBuilder();
            // q is true inside quotes; quoted remembers that the current field was quoted, so a
            // final "" at the end of the text still yields an empty field.
            bool q = false, quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (q)
                {
                    // Inside quotes a doubled quote adds one quote and a single quote ends
                    // quoting; characters after the closing quote join the same field.
                    if (c != '"') f.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { f.Append('"'); i++; }
                    else q = false;
                }
                else if (c == '"') q = quoted = true;
                else if (c == d) { row.Add(f.ToString()); f.Clear(); quoted = false; }
                else if (c == '\r' || c == '\n')
                {
                    // CR LF counts as one row break, as does a lone CR or LF.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(f.ToString()); f.Clear(); quoted = false;
                    rows.Add(row.ToArray()); row.Clear();
                }
                else f.Append(c);
            }
            // Adds a last row that has no line break after it; text ending in a line break adds no
            // empty row.
            if (f.Length > 0 || row.Count > 0 || quoted) { row.Add(f.ToString()); rows.Add(row.ToArray()); }
            return Table(name, rows);
        }

        // The first row names the columns; a column holding values of one type gets that type, others are text.
        private static DataTable Table(string name, List<object[]> rows)
        {
            var t = new DataTable(name);
            // Drops rows whose values are all null, DBNull or empty strings, blank CSV lines among
            // them, so the first remaining row gives the headers.
            rows = rows.Where(r => r.Any(v => v != null && v != DBNull.Value && !"".Equals(v))).ToList();
            if (rows.Count == 0) return t;
            // n is the widest row's length; At treats cells past a shorter row's end as null.
            int n = rows.Max(r => r.Length);
            Func<object[], int, object> At = (r, i) => i < r.Length && r[i] != null && r[i] != DBNull.Value ? r[i] : null;
            for (int i = 0; i < n; i++)
            {
                // A blank header becomes "Column" plus its 1-based position; a repeated name gets
                // a number from 2 on, so two "Name" headers give "Name" and "Name2".
                string h = Convert.ToString(At(rows[0], i), CultureInfo.InvariantCulture).Trim(), c = h.Length > 0 ? h : "Column" + (i + 1);
                for (int k = 2; t.Columns.Contains(c); k++) c = (h.Length > 0 ? h : "Column") + k;
                // Types come from the data rows only. CSV cells are all strings, so CSV columns
                // stay text; a workbook column mixing doubles and strings, or holding no values,
                // becomes text too.
                var types = rows.Skip(1).Select(r => At(r, i)).Where(v => v != null).Select(v => v.GetType()).Distinct().ToList();
                t.Columns.Add(c, types.Count == 1 ? types[0] : typeof(string));
            }
            foreach (var r in rows.Skip(1))
                t.Rows.Add(Enumerable.Range(0, n).Select(i => {
                    object v = At(r, i);
                    // Text columns store values formatted by Text; missing cells become DBNull.
                    return v != null ? t.Columns[i].DataType == typeof(string) ? Text(v) : v : DBNull.Value;
                }).ToArray());
            // Marks the loaded rows unchanged instead of added.
            t.AcceptChanges();
            return t;
        }

        // A value as text: dates in ISO form, binary data in base64, numbers in the invariant culture.
        public static string Text(object v)
        {
            byte[] b = v as byte[];
            if (b != null)
                return Convert.ToBase64String(b);
            if (v is DateTime)
            {
                DateTime dt = (DateTime)v;
                // A time of midnight prints only the date; FFFFFFF drops trailing zero digits, so
                // whole seconds show no fraction.
                return dt.ToString(dt.TimeOfDay.Ticks == 0 ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        // By the file's extension: .csv, .xml, else HTML.
        public static void Write(DataTable t, string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            if (ext == ".xml")
            {
                // WriteXml needs a table name, so an unnamed table takes the file's name.
                if (t.TableName.Length == 0) t.TableName = Path.GetFileNameWithoutExtension(path);
                t.WriteXml(path, XmlWriteMode.WriteSchema);
                return;
            }
            var cols = t.Columns.Cast<DataColumn>().ToList();
            using (var w = new StreamWriter(path, false, Encoding.UTF8))
                if (ext == ".csv")
                {
                    // Header names are escaped like the cells; each line ends in CR LF.
                    w.Write(string.Join(",", cols.Select(c => Csv(c.ColumnName))) + "\r\n");
                    foreach (DataRow r in t.Rows) w.Write(string.Join(",", cols.Select(c => Csv(Text(r[c])))) + "\r\n");
                }
                else
                {
                    // Table name, column names and cells are HTML-encoded, so markup in the data
                    // shows as text.
                    w.Write("<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(t.TableName) + "</title></head><body>\n<table border=\"1\">\n<tr>" +
                        string.Concat(cols.Select(c => "<th>" + WebUtility.HtmlEncode(c.ColumnName) + "</th>")) + "</tr>\n");
                    foreach (DataRow r in t.Rows) w.Write("<tr>" + string.Concat(cols.Select(c => "<td>" + WebUtility.HtmlEncode(Text(r[c])) + "</td>")) + "</tr>\n");
                    w.Write("</table>\n</body></html>\n");
                }
        }

        private static string Csv(string s)
        {
            // Quotes a field that holds a comma, semicolon, tab, quote or line break, doubling its
            // quotes: a"b becomes "a""b".
            return s.IndexOfAny(new[] { ',', ';', '\t', '"', '\r', '\n' }) < 0 ? s : "\"" + s.Replace("\"", "\"\"") + "\"";
        }
    }
}
