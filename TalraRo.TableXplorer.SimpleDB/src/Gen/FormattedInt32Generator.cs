namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    [GeneratorDescription(
        Guid = "{4E4D559B-3CFD-4619-AAE0-320F30BF3B23}",
        ResourceName = "FormattedInt32GeneratorName",
        ParametersType = typeof(FormattedInt32GeneratorParameters))
    ]
    internal class FormattedInt32Generator : Int32Generator
    {
        public override string Next()
        {
            string result = base.Next();

            if (result != null)
            {
                var p = Parameters.As<FormattedInt32GeneratorParameters>();

                try
                {
                    // An invalid format string throws FormatException, so fall back to the default
                    // text and keep generating. A null from the base stays null.
                    result = int.Parse(result).ToString(p.Format);
                }
                catch (System.FormatException)
                {
                }
            }

            return result;
        }
    }
}
