/*
 * Produces ints from Low to High, either by stepping through them by Increment with wraparound or
 * by picking one at random. When Low exceeds High, IsValid sets Error and Next returns null. The
 * sequence position stays in a field until Reset clears it.
 */
using TalraRo.AzureXplorer.Gen.Properties;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Gen
{
    [GeneratorDescription(
        Guid = "{89073F2B-649C-49bf-85D3-21D2BF40E186}",
        AppliesTo = EntityPropertyType.Numeric,
        ResourceName = "Int32GeneratorName",
        ParametersType = typeof(Int32GeneratorParameters)
    )]
    public class Int32Generator : BaseGenerator
    {
        /// <summary>
        /// Next sequence value; null means not started, and the first call sets it to High for a
        /// negative step or Low otherwise.
        /// </summary>
        private int? _SeqValue;

        private bool IsValid(Int32GeneratorParameters @params)
        {
            return @params.High >= @params.Low;
        }

        public override bool IsValid()
        {
            var @params = Parameters.As<Int32GeneratorParameters>();
            if (!IsValid(@params))
            {
                Error = Resources.MinValueIsGreaterThanMaxValue;
                return false;
            }
            return true;
        }

        public override void Reset()
        {
            base.Reset();
            _SeqValue = null;
        }

        public override object Next()
        {
            var @params = Parameters.As<Int32GeneratorParameters>();
            if (!IsValid(@params))
            {
                return null;
            }

            if (@params.IsSequential)
            {
                if (@params.Low == @params.High)
                {
                    // A one-value range returns that value without touching the sequence.
                    return @params.Low;
                }
                if (_SeqValue == null)
                {
                    _SeqValue = @params.Increment < 0 ? @params.High : @params.Low;
                }
                var next = _SeqValue.Value;
                _SeqValue += (short)@params.Increment;
                if (@params.Increment > 0)
                {
                    while (_SeqValue.Value > @params.High)
                    {
                        // Wraps modulo the range size: with Low 1, High 5 and step 2 the output is
                        // 1, 3, 5, and then 7 becomes 7 - 5 + 1 - 1 = 2.
                        _SeqValue = _SeqValue.Value - @params.High + @params.Low - 1;
                    }
                }
                else
                {
                    while (_SeqValue.Value < @params.Low)
                    {
                        // Counting down by 2 over 1 to 5 gives 5, 3, 1, and then -1 becomes 5 + 1
                        // - (1 - -1) = 4.
                        _SeqValue = @params.High + 1 - (@params.Low - _SeqValue);
                    }
                }
                return next;
            }
            // NextDouble is below 1, so the offset runs from 0 to High - Low and this mode returns
            // Low to High inclusive.
            return (int)(@params.Low + (long)(Random.NextDouble() * ((long)@params.High - @params.Low + 1)));
        }

    }
}
