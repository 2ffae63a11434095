/*
 * Settings for the text-shuffle generator, whose source text starts as an embedded default
 * resource.
 */
using System;
using System.IO;
using System.Reflection;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    using StringComparison = System.StringComparison;

    internal class TextShuffleGeneratorParameters : VariableLengthGeneratorParameters
    {
        private string m_text;

        public string Text { get { return this.m_text; } set { if (false == string.Equals(this.m_text, value, StringComparison.CurrentCulture)) { this.m_text = value; this.NotifyPropertyChanged(); } } }

        public TextShuffleGeneratorParameters()
        {
            // Each new instance reads the whole embedded text; if the resource is absent the
            // stream is null and the StreamReader constructor throws ArgumentNullException.
            this.Text = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalraRo.TableXplorer.SimpleDB.Gen.TextShuffleDefaultText.txt")).ReadToEnd();
        }

        public override Type GetGeneratorType()
        {
            return typeof(TextShuffleGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof(TextShuffleDesigner);
        }
    }
}
