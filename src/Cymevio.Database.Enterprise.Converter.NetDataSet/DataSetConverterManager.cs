/*
 * Copies a DataSet table by table: each column keeps its type when it is primitive or in the
 * simple list, every other column becomes string, and ToValue converts each cell to its new
 * column's type.
 */
using System;
using System.Data;
using System.Linq;
using Cymevio.Database.Provider;

namespace Cymevio.Database.Enterprise.Converter.NetDataSet
{
    // Copies a data set for reporting; columns of non-simple types (byte[], documents, ...) become text.
    public class DataSetConverterManager
    {
        private static readonly Type[] simple = { typeof(string), typeof(decimal), typeof(DateTime), typeof(DateTimeOffset), typeof(TimeSpan), typeof(Guid) };

        public DataSet ConvertDataSet(DatabaseProvider provider, DataSet ds)
        {
            // A null input yields an empty set named "Report".
            var result = new DataSet((ds == null ? null : ds.DataSetName) ?? "Report");
            if (ds == null)
                return result;
            foreach (DataTable src in ds.Tables)
            {
                DataTable dt = result.Tables.Add(src.TableName);
                foreach (DataColumn c in src.Columns)
                    dt.Columns.Add(c.ColumnName, c.DataType.IsPrimitive || simple.Contains(c.DataType) ? c.DataType : typeof(string));
                foreach (DataRow r in src.Rows)
                    dt.Rows.Add(src.Columns.Cast<DataColumn>().Select(c => ToValue(r[c], dt.Columns[c.Ordinal].DataType)).ToArray());
            }
            return result;
        }

        /// <summary>
        /// Null becomes DBNull, and cells of kept columns and strings pass through; byte arrays up
        /// to 32 bytes become hex, e.g. {0x01, 0xAB} gives "0x01AB", and longer ones become a size
        /// such as "&lt;40 bytes&gt;".
        /// </summary>
        private static object ToValue(object v, Type target)
        {
            if (v == null || v is DBNull || target != typeof(string) || v is string)
                return v ?? DBNull.Value;
            byte[] bytes = v as byte[];
            if (bytes != null)
                return bytes.Length <= 32 ? "0x" + BitConverter.ToString(bytes).Replace("-", "") : "<" + bytes.Length + " bytes>";
            return Convert.ToString(v);
        }
    }
}
