namespace TalraRo.TableXplorer.Azure.Gen
{
    /// <summary>
    /// How many times the preceding pattern element may occur; Repeat covers an explicit count.
    /// </summary>
    enum RegexpQuantifier
    {
        ExactlyOnce,
        ZeroOrMore,
        OneOrMore,
        IncludeOrNot,
        Repeat
    }
}
