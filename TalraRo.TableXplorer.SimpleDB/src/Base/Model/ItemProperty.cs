namespace TalraRo.TableXplorer.SimpleDB.Base.Model
{
    /// <summary>
    /// The select list of the item's own name (itemName()).
    /// </summary>
    internal static class ItemProperty
    {
        public static readonly string[] ItemName = { "itemName()" };
    }
}
