namespace TalraRo.AzureXplorer.Services.TableService
{
    /// <summary>
    /// The Edm type of an entity property. The first eight keep the order of the type combo boxes,
    /// which cast their SelectedIndex; Numeric and All name groups of types (data generators).
    /// </summary>
    public enum EntityPropertyType
    {
        String,
        Int32,
        Int64,
        Guid,
        Double,
        DateTime,
        Boolean,
        Binary,
        Numeric,
        All
    }
}
