using System;

namespace TalraRo.TableXplorer.Azure.Gen {
    [GeneratorDescription(
        Guid = "{0735CEF7-4D4F-42da-B5D1-92D92246CB89}",
        AppliesTo = EntityPropertyType.Double, 
        ResourceName="DoubleGeneratorName",
        ParametersType=typeof(DoubleGeneratorParameters))]
    class DoubleGenerator : BaseGenerator {

        /// <summary>
        /// Null until the first sequential value. Reset clears it so the sequence restarts.
        /// </summary>
        private double? _SeqValue;

        private bool IsValid(DoubleGeneratorParameters @params) {
            return @params.High >= @params.Low;
        }

        public override bool IsValid() {
            var p = Parameters.As<DoubleGeneratorParameters>();
            if (!IsValid(p)) {
                Error = Properties.Error.MinValueIsGreaterThanMaxValue;
                return false;
            }
            return true;
        }

        public override void Reset() {
            base.Reset();
            _SeqValue = null;
        }

        public override object Next() {
            var p = Parameters.As<DoubleGeneratorParameters>();
            // Returns null when Low > High. IsValid sets Error for that case.
            if (!IsValid(p)) {
                return null;
            }

            if (p.IsSequential) {
                // The first value is High for a negative Increment. Otherwise it is Low.
                _SeqValue = _SeqValue ?? (p.Increment < 0 ? p.High : p.Low);
                double next = _SeqValue.Value;
                // The increment is cast to short, so each step is a whole number.
                _SeqValue += (short)p.Increment;

                if (p.Increment > 0) {
                    // With Low 0, High 5 and Increment 2 the values are 0, 2, 4, and then 6
                    // becomes 0.
                    while (_SeqValue.Value > p.High) {
                        _SeqValue = _SeqValue.Value - p.High + p.Low - 1;
                    }
                } else {
                    while (_SeqValue.Value < p.Low) {
                        _SeqValue = (p.High + 1) - (p.Low - _SeqValue);
                    }
                }
                return next;
            }

            // The conversion to decimal throws OverflowException when the range exceeds decimal's
            // limits.
            var d = (decimal)((double)p.High - p.Low);
            // There is no truncation here, so results run from Low up to just below High.
            var x = (Random.NextDouble() * (double)d + p.Low);
            return x;
        }
    }
}
