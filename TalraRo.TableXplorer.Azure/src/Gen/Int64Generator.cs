/*
 * Produces Int64 values between Low and High inclusive, either as a stepping sequence or at
 * random, depending on IsSequential. The sequence position lives in m_seqValue between calls;
 * Reset clears it, so the next sequential call starts again at a bound. When High is below Low,
 * IsValid reports an error and Next returns null.
 */
namespace TalraRo.TableXplorer.Azure.Gen
{
    using System;

    using TalraRo.TableXplorer.Azure.Infrastructure;
    using TalraRo.TableXplorer.Azure.Properties;

    [GeneratorDescription(
        Guid = "{F46FB07A-1377-422e-BCF1-A9E0EE0A8B9D}",
        AppliesTo = EntityPropertyType.Int64,
        ResourceName = "Int64GeneratorName",
        ParametersType = typeof(Int64GeneratorParameters))]
    class Int64Generator: BaseGenerator
    {
        /// <summary>
        /// Next sequential value to hand out; null means no sequential call has happened since
        /// construction or the last Reset.
        /// </summary>
        private Nullable<Int64> m_seqValue;

        #region Private helper methods

        private bool IsValid(Int64GeneratorParameters @params)
        {
            return (@params.High >= @params.Low);
        }

        #endregion

        #region Base class overrides

        public override bool IsValid()
        {
            var @params = Parameters.As<Int64GeneratorParameters>();
            if (!IsValid(@params))
            {
                Error = Properties.Error.MinValueIsGreaterThanMaxValue;
                return false;
            }
            return true;
        }

        public override void Reset()
        {
            base.Reset();
            // ReSharper disable once RedundantNameQualifier
            m_seqValue = default(Nullable<Int64>);
        }

        public override object Next()
        {
            var @params = Parameters.As<Int64GeneratorParameters>();
            if (!IsValid(@params))
            {
                return null;
            }
            if (@params.IsSequential)
            {
                #region Sequential

                if (!m_seqValue.HasValue)
                {
                    // A negative increment counts down from High; a zero or positive one counts up
                    // from Low.
                    m_seqValue = (@params.Increment < 0)
                        ? @params.High
                        : @params.Low;
                }
                Int64 result = m_seqValue.Value;

                m_seqValue += (Int16)@params.Increment;
                // Wrap-around: with Low 1, High 10 and Increment 3 the values are 1, 4, 7, 10,
                // then 13 becomes 13 - 10 + 1 - 1 = 3. The loop repeats for steps wider than the
                // range.
                if (@params.Increment > 0)
                {
                    while (m_seqValue.Value > @params.High)
                    {
                        m_seqValue = m_seqValue.Value - @params.High + @params.Low - 1;
                    }
                }
                else
                {
                    // Counting down with Low 1, High 10 and Increment -4 gives 10, 6, 2, then -2 +
                    // 10 = 8. A zero increment enters neither loop and repeats one value.
                    while (m_seqValue.Value < @params.Low)
                    {
                        m_seqValue = m_seqValue.Value + (@params.High - @params.Low + 1);
                    }
                }
                return result;
                #endregion
            }
            else
            {
                #region Random
                // High is at least Low here, so the difference is not negative before the unsigned
                // cast.
                UInt64 seqlen = (UInt64)(@params.High - @params.Low);
                // NextDouble is below 1, so the offset runs from 0 to seqlen and the result from
                // Low to High inclusive. The offset is never negative, so truncation rounds it down.
                var offset = Math.Min((UInt64)(Random.NextDouble() * ((double)seqlen + 1)), seqlen);
                var rndValue = @params.Low + (Int64)offset;
                return rndValue;
                #endregion
            }
        }

        #endregion
    }
}
