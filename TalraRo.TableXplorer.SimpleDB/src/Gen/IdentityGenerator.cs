/*
 * Produces identity values, either a fresh GUID on each call or a number sequence that steps from
 * Low to High by Increment and wraps around within that range. The sequence position lives in
 * m_seqValue and restarts on Reset, and IsValid reports a minimum greater than the maximum as an
 * error.
 */
using System;

using System.Windows.Forms;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    [GeneratorDescription(
        Guid = "{F47CB6A7-10F5-4e31-BEB4-05CA4DB2C442}",
        ResourceName = "IdentityGeneratorName",
        ParametersType = typeof(IdentityGeneratorParameters))]
    internal class IdentityGenerator : BaseGenerator
    {
        private long? m_seqValue;

        public override void Reset() {
            base.Reset();
            m_seqValue = null;
        }

        private bool IsValid(IdentityGeneratorParameters @params) {
            return
                @params.UseGuid ||
                @params.High >= @params.Low;
        }

        public override bool IsValid() {
            var parameters = Parameters.As<IdentityGeneratorParameters>();
            if (!IsValid(parameters)) {
                Error = TalraRo.TableXplorer.SimpleDB.Properties.Error.MinValueIsGreaterThanMaxValue;
                return false;
            }
            else {
				return true;
			}
        }

        public override string Next() {
            var parameters = Parameters.As<IdentityGeneratorParameters>();
            if (!IsValid(parameters)) {
                return null;
            }

            if (parameters.UseGuid) {
                Guid guid = Guid.NewGuid();
                return guid.ToString("D");
            }

            // The first call starts at High when counting down and at Low otherwise.
            if (m_seqValue == null) {
                m_seqValue = parameters.Increment < 0 ? parameters.High : parameters.Low;
            }

            long value = m_seqValue.Value;
            m_seqValue = m_seqValue + (short)parameters.Increment;

            // Wraps by the overshoot: Low 1, High 5, Increment 2 yields 1, 3, 5, then 7 becomes 7
            // - 5 + 1 - 1 = 2; counting down by 2 yields 5, 3, 1, then -1 becomes 6 - 2 = 4. An
            // Increment of zero repeats the same value.
            if (parameters.Increment > 0)
            {
                while (m_seqValue > parameters.High)
                {
                    m_seqValue = m_seqValue - parameters.High + parameters.Low - 1;
                }
            }
            else
            {
                while (m_seqValue < parameters.Low)
                {
                    m_seqValue = (parameters.High + 1) - (parameters.Low - m_seqValue);
                }
            }

            string val;
            // An invalid Format string falls back to the default number text.
            try {
                val = value.ToString(parameters.Format);
            }
            catch (FormatException) {
                val = value.ToString();
            }
            return val;
        }
    }
}
