using System;
using TalraRo.TableXplorer.Azure.Properties;

namespace TalraRo.TableXplorer.Azure.Gen
{
    [GeneratorDescription(
        Guid = "{F47CB6A7-10F5-4e31-BEB4-05CA4DB2C442}",
        AppliesTo = EntityPropertyType.String,
        ResourceName = "IdentityGeneratorName",
        ParametersType = typeof(IdentityGeneratorParameters)
    )]
    internal class IdentityGenerator : BaseGenerator
    {
        /// <summary>
        /// Null until the first Next; Reset clears it so the sequence restarts.
        /// </summary>
        private long? _SeqValue;

        public override void Reset()
        {
            base.Reset();
            _SeqValue = null;
        }

        private bool IsValid(IdentityGeneratorParameters @params)
        {
            // Low and High are not checked in GUID mode.
            return @params.UseGuid || @params.High >= @params.Low;
        }

        public override bool IsValid()
        {
            var @params = Parameters.As<IdentityGeneratorParameters>();
            if (!IsValid(@params))
            {
                Error = Properties.Error.MinValueIsGreaterThanMaxValue;
                return false;
            }
            return true;
        }

        public override object Next()
        {
            var @params = Parameters.As<IdentityGeneratorParameters>();
            if (!IsValid(@params))
            {
                return null;
            }

            object val;
            if (@params.UseGuid)
            {
                var guid = Guid.NewGuid();
                try
                {
                    // Only the GUID format specifiers are accepted; anything else falls back to
                    // the default form.
                    val = guid.ToString(@params.Format);
                }
                catch (FormatException)
                {
                    val = guid.ToString(); //fallback
                }
            }
            else
            {
                if (_SeqValue == null)
                {
                    // A negative step counts down from High; a zero step stays on Low.
                    _SeqValue = @params.Increment < 0 ? @params.High : @params.Low;
                }

                var next = _SeqValue.Value;
                _SeqValue += (short)@params.Increment;
                if (@params.Increment > 0 )
                {
                    // Wraps into Low..High; with Low 1, High 10, step 3: 1, 4, 7, 10, then 13
                    // becomes 3.
                    while (_SeqValue.Value > @params.High)
                    {
                        _SeqValue = _SeqValue.Value - @params.High + @params.Low - 1;
                    }
                }
                else
                {
                    // Counting down with Low 1, High 10, step -3 gives 10, 7, 4, 1, then -2
                    // becomes 8.
                    while (_SeqValue.Value < @params.Low)
                    {
                        _SeqValue = @params.High + 1 - (@params.Low - _SeqValue);
                    }
                }
                try
                {
                    val = next.ToString(@params.Format);
                }
                catch (FormatException)
                {
                    val = next.ToString(); //fallback
                }
            }
            return val;
        }

    }
}
