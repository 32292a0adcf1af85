namespace Cymevio.Framework.Query
{
    // The name is used as the template subfolder (TemplateFolder\SQL\...).
    public enum QueryType
    {
        SQL
    }
}
