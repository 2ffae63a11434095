/*
 * Produces double values between Low and High, either at random or as a sequence that steps by
 * Increment and wraps around the range. Validation fails when High is below Low, and Next then
 * returns null. The current sequence position is kept in m_seqValue between calls and cleared by
 * Reset.
 */
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    [GeneratorDescription(Guid = "{0735CEF7-4D4F-42da-B5D1-92D92246CB89}",
                          ResourceName = "DoubleGeneratorName",
                          ParametersType = typeof(DoubleGeneratorParameters))]
    class DoubleGenerator : BaseGenerator
    {
        /// <summary>
        /// Null means the sequence has not started; the first Next picks the start bound.
        /// </summary>
        private double? m_seqValue;

        private bool IsValid(DoubleGeneratorParameters @params)
        {
            return @params.High >= @params.Low;
        }

        public override bool IsValid()
        {
            DoubleGeneratorParameters args = Parameters.As<DoubleGeneratorParameters>();
            if (!IsValid(args))
            {
                Error = Properties.Error.MinValueIsGreaterThanMaxValue;
                return false;
            }
            return true;
        }

        public override void Reset()
        {
            base.Reset();
            m_seqValue = null;
        }

        public override string Next()
        {
            DoubleGeneratorParameters args = Parameters.As<DoubleGeneratorParameters>();

            if (!IsValid(args))
            {
                return null;
            }

            double intValue;
            if (args.IsSequential)
            {
                if (!m_seqValue.HasValue)
                {
                    // Counting down starts at High, counting up or a zero increment starts at Low.
                    // A zero increment takes the else branch, never wraps and repeats Low.
                    m_seqValue = args.Increment < 0 ? args.High : args.Low;
                }

                intValue = m_seqValue.Value;

                m_seqValue += args.Increment;
                if (args.Increment > 0)
                {
                    while (m_seqValue > args.High)
                    {
                        // Wraps past High back towards Low, e.g. Low 0, High 10, Increment 4 gives
                        // 0, 4, 8, then 12 becomes 12 - 10 + 0 - 1 = 1.
                        m_seqValue = m_seqValue - args.High + args.Low - 1;
                    }
                }
                else
                {
                    while (m_seqValue < args.Low)
                    {
                        // Wraps below Low back towards High, e.g. Low 0, High 10, Increment -4
                        // gives 10, 6, 2, then -2 becomes 11 - (0 - -2) = 9.
                        m_seqValue = (args.High + 1) - (args.Low - m_seqValue);
                    }
                }
            }
            else
            {
                decimal span = (decimal)(args.High - args.Low);
                // NextDouble lies in [0, 1), so the value lies in [Low, High); with Low equal to
                // High it is always Low.
                intValue = (Random.NextDouble() * (double)span) + args.Low;
            }

            return intValue.ToString();
        }
    }
}
