/*
 * Generates SELECT, INSERT, UPDATE or DELETE text for a table from the provider's column info.
 * Names are quoted with provider.Quote, each value is written as @ plus the column name, and key
 * columns come from a "pk" field read by IsKey.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Logic.Sql
{
    public enum SqlStatement { Select, Insert, Update, Delete }

    // Builds statement templates for a table from its column info (name, pk); values are left as @parameters.
    public static class SqlCreatorFactory
    {
        public static string GetTableSql(DatabaseProvider provider, SqlStatement stmt, DbTable table)
        {
            DataTable info = provider.GetTableColumnInfo(table.Name);
            // The name field is "name" when present, otherwise the info's first column.
            DataColumn nameCol = info.Columns.Contains("name") ? info.Columns["name"] : info.Columns.Count > 0 ? info.Columns[0] : null;
            DataColumn keyCol = info.Columns.Contains("pk") ? info.Columns["pk"] : null;
            if (nameCol == null || info.Rows.Count == 0)
                throw new InvalidOperationException("No columns found for table " + table.Name);
            var cols = new List<string>();
            var keys = new List<string>();
            foreach (DataRow r in info.Rows)
            {
                string c = Convert.ToString(r[nameCol]);
                cols.Add(c);
                if (keyCol != null && IsKey(r[keyCol]))
                    keys.Add(c);
            }
            if (keys.Count == 0)
                keys = cols;
            string t = provider.Quote(table.Name);
            string where = " WHERE " + string.Join(" AND ", keys.Select(k => provider.Quote(k) + " = " + Param(k)));
            switch (stmt)
            {
                case SqlStatement.Insert:
                    return "INSERT INTO " + t + " (" + string.Join(", ", cols.Select(c => provider.Quote(c))) + ")\r\nVALUES (" + string.Join(", ", cols.Select(Param)) + ")";
                case SqlStatement.Update:
                    // If every column is a key, the SET list would be empty, so the first column
                    // is set instead.
                    return "UPDATE " + t + "\r\nSET " + string.Join(", ", cols.Except(keys).DefaultIfEmpty(cols[0]).Select(c => provider.Quote(c) + " = " + Param(c))) + "\r\n" + where.Trim();
                case SqlStatement.Delete:
                    return "DELETE FROM " + t + "\r\n" + where.Trim();
                default:
                    return "SELECT " + string.Join(", ", cols.Select(c => provider.Quote(c))) + "\r\nFROM " + t;
            }
        }

        private static string Param(string column)
        {
            // Characters other than letters and digits become '_', so "order date" gives
            // @order_date.
            return "@" + new string(column.Select(ch => char.IsLetterOrDigit(ch) ? ch : '_').ToArray());
        }

        private static bool IsKey(object v)
        {
            string s = Convert.ToString(v).Trim().ToUpperInvariant();
            long n;
            // A number is a key when it is above zero, so "0" is not a key and "2" is; other text
            // counts only as TRUE, T, YES or PRI, in any case.
            return long.TryParse(s, out n) ? n > 0 : s == "TRUE" || s == "T" || s == "YES" || s == "PRI";
        }
    }
}
