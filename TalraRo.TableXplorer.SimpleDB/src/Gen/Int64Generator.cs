/*
 * Produces 64-bit integers as strings, either random within the Low to High range or as a sequence
 * that steps by Increment and wraps around inside that range. The sequence position lives in
 * m_seqValue between calls, and Reset clears it so the next call starts over.
 */
namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    using System;

    /// <summary>
    /// 64-bit integer value generator
    /// </summary>
    [GeneratorDescription(Guid = "{F46FB07A-1377-422e-BCF1-A9E0EE0A8B9D}",
        ResourceName = "Int64GeneratorName",
        ParametersType = typeof(Int64GeneratorParameters))]
    internal class Int64Generator : BaseGenerator
    {
        /// <summary>
        /// Null means the sequence has not started. The first sequential call sets it from Low or
        /// High depending on the sign of Increment.
        /// </summary>
        private long? m_seqValue = null;

        public Int64Generator()
        {
        }

        private bool IsValid(Int64GeneratorParameters @params)
        {
            return (@params.High >= @params.Low);
        }

        public override bool IsValid()
        {
            var @params = Parameters.As<Int64GeneratorParameters>();

            if (!IsValid(@params))
            {
                // Sets the error text read by the caller and reports the parameters as invalid.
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
            var @params = Parameters.As<Int64GeneratorParameters>();

            if (!IsValid(@params))
            {
                // Next gives null, not an error, when High is below Low.
                return null;
            }

            long value;
            if (@params.IsSequential)
            {
                if (!m_seqValue.HasValue)
                {
                    // A negative increment counts down from High; zero or a positive one counts up
                    // from Low.
                    m_seqValue = ((@params.Increment < 0) ? @params.High : @params.Low);
                }

                value = m_seqValue.Value;
                // The value is captured before the step, so the first call returns the start value
                // itself.
                m_seqValue += @params.Increment;

                if (@params.Increment > 0)
                {
                    while (m_seqValue.Value > @params.High)
                    {
                        // Wraps past High back near Low. With Low 1, High 5 and Increment 2 the
                        // calls give 1, 3, 5, then 7 becomes 7-5+1-1 = 2, then 4, then 6 becomes
                        // 1.
                        m_seqValue = m_seqValue.Value - @params.High + @params.Low - 1;
                    }
                }
                else
                {
                    while (m_seqValue.Value < @params.Low)
                    {
                        // Wraps below Low back near High. With Low 1, High 5 and Increment -2 the
                        // calls give 5, 3, 1, then -1 becomes 6-(1-(-1)) = 4.
                        m_seqValue = (@params.High + 1) - (@params.Low - m_seqValue.Value);
                    }
                }
            }
            else
            {
                // Difference taken as ulong so a wide range does not read as negative. NextDouble is
                // below 1, so the offset runs from 0 to range and the value from Low to High inclusive.
                var range = (ulong)(@params.High - @params.Low);
                value = @params.Low + (long)Math.Min((ulong)(Random.NextDouble() * ((double)range + 1)), range);
            }

            return value.ToString();
        }
    }
}
