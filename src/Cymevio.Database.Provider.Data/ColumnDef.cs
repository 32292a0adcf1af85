using System;

namespace Cymevio.Database.Provider.Data
{
    // A column as the table designer edits it; OldName is its name in the database, null for a new column.
    public class ColumnDef
    {
        public string Name = "", OldName, Type = "", Length = "", Default = "";
        public bool Nullable = true, PrimaryKey;

        public string FullType
        {
            get { return Length.Length > 0 ? Type + "(" + Length + ")" : Type; }
        }

        // The column clause of CREATE/ALTER TABLE; the primary key is a table constraint.
        public string Sql(DatabaseProvider p)
        {
            return p.Quote(Name) + " " + FullType + (Nullable ? "" : " NOT NULL") + (Default.Length > 0 ? " DEFAULT " + Default : "");
        }

        public ColumnDef As(string name)
        {
            var c = (ColumnDef)MemberwiseClone();
            c.Name = name;
            return c;
        }

        public bool SameAs(ColumnDef o)
        {
            return string.Equals(FullType, o.FullType, StringComparison.OrdinalIgnoreCase) && Nullable == o.Nullable && Default == o.Default;
        }
    }
}
