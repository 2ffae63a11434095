/*
 * Generates strings from a regexp-like expression by parsing it once into a node tree and asking
 * the tree for a value on each call.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    using TalraRo.TableXplorer.SimpleDB;

    /// <summary>
    /// The attribute ties this generator to a fixed id, a display-name resource and its
    /// RegexpGeneratorParameters type.
    /// </summary>
    [GeneratorDescription(Guid = "{15A9DFA7-7154-41e2-86DA-F8E63914F8FC}", ResourceName = "RegexpGeneratorName", ParametersType = typeof(RegexpGeneratorParameters))]
    internal class RegexpGenerator : BaseGenerator
    {
        private RegexpNodeBase m_expressionTree;

        public override bool IsValid()
        {
            RegexpGeneratorParameters parameters = this.Parameters.As<RegexpGeneratorParameters>();
            try
            {
                // Parses only to validate; the tree is discarded, and only ApplicationException is
                // turned into Error, others propagate.
                RegexpNodeBase.Parse(parameters.Expression);
                return true;
            }
            catch (ApplicationException ex)
            {
                this.Error = ex.Message;
                return false;
            }
        }

        public override string Next()
        {
            // Parsed lazily on first use and cached, so edits to Expression after that do not
            // affect this instance.
            if (null == this.m_expressionTree)
            {
                RegexpGeneratorParameters parameters = this.Parameters.As<RegexpGeneratorParameters>();
                this.m_expressionTree = RegexpNodeBase.Parse(parameters.Expression);
            }
            return this.m_expressionTree.Next(this.Random);
        }
    }
}
