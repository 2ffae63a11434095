namespace TalraRo.TableXplorer.Common.Infrastructure
{
    /// <summary>
    /// A saved query: its name and text.
    /// </summary>
    public class Query
    {
        public Query(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public string Content { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
