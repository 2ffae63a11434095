namespace TalraRo.AzureXplorer.Services.TableService
{
    /// <summary>
    /// The Edm type of an entity property. The first eight keep the order of the type combo boxes,
    /// which cast their SelectedIndex. Numeric and All are the data generators' names for Int32 (the
    /// Int32 generator) and String (the constant generator, whose value is text).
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
        Numeric = Int32,
        All = String
    }
}
