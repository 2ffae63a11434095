using System;


namespace TalraRo.TableXplorer.Azure.Gen
{
    [GeneratorDescription(
        Guid = "{15A9DFA7-7154-41e2-86DA-F8E63914F8FC}",
        AppliesTo = EntityPropertyType.String,
        ResourceName = "RegexpGeneratorName",
        ParametersType = typeof(RegexpGeneratorParameters))
    ]
    internal class RegexpGenerator : BaseGenerator
    {
        RegexpNodeBase _ExpressionTree;

        /// <summary>
        /// This only checks syntax. The parsed tree is discarded and word-list files are not
        /// opened, so a missing file surfaces only on Next.
        /// </summary>
        public override bool IsValid()
        {
            var regexgenparam = Parameters.As<RegexpGeneratorParameters>();
            try
            {
                RegexpNodeBase.Parse(regexgenparam.Expression);
                return true;
            }
            catch (ApplicationException ex)
            {
                Error = ex.Message;
                return false;
            }
        }

        public override object Next()
        {
            // Parsed once on first use; later changes to Expression do not affect this instance.
            if (_ExpressionTree == null)
            {
                var regexgenparam = Parameters.As<RegexpGeneratorParameters>();
                _ExpressionTree = RegexpNodeBase.Parse(regexgenparam.Expression);
            }
            return _ExpressionTree.Next(Random);
        }
    }
}
