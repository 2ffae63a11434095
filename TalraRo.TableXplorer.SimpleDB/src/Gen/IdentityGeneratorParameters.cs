/*
 * Settings for the identity generator: a long range with an int step, an output format and a
 * UseGuid switch, plus the inherited MaxLength. Each setter stores and notifies only on a real
 * change.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    using StringComparison = System.StringComparison;

    internal class IdentityGeneratorParameters : VariableLengthGeneratorParameters
    {
        private bool m_useGuid;
        private string m_format;
        private long m_high;
        private long m_low;
        private int m_increment;

        public bool UseGuid { get { return this.m_useGuid; } set { if (this.m_useGuid != value) { this.m_useGuid = value; this.NotifyPropertyChanged(); } } }

        /// <summary>
        /// Compared with the current culture, so only text that differs is stored and raises
        /// PropertyChanged.
        /// </summary>
        public string Format { get { return this.m_format; } set { if (false == string.Equals(this.m_format, value, StringComparison.CurrentCulture)) { this.m_format = value; this.NotifyPropertyChanged(); } } }

        public long High { get { return this.m_high; } set { if (this.m_high != value) { this.m_high = value; this.NotifyPropertyChanged(); } } }

        public long Low { get { return this.m_low; } set { if (this.m_low != value) { this.m_low = value; this.NotifyPropertyChanged(); } } }

        public int Increment { get { return this.m_increment; } set { if (this.m_increment != value) { this.m_increment = value; this.NotifyPropertyChanged(); } } }

        /// <summary>
        /// Defaults count from 1 to int.MaxValue in steps of 1, though High is a long. The "D10"
        /// format fits that bound: 2147483647 has exactly ten digits, and 1 prints as "0000000001".
        /// No subscriber can exist yet, so these notifications reach no handler.
        /// </summary>
        public IdentityGeneratorParameters()
        {
            this.Low = 1;
            this.High = int.MaxValue;
            this.Increment = 1;
            this.Format = "D10";
        }

        public override Type GetGeneratorType()
        {
            return typeof(IdentityGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof(IdentityDesigner);
        }
    }
}
