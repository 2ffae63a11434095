/*
 * Produces long values from Low to High inclusive, either at random or as a sequence that advances
 * by Increment and wraps inside the range; Reset clears the sequence so the next call starts
 * again, and IsValid reports Low above High through Error.
 */
using System;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Gen {
    [GeneratorDescription(
        Guid = "{F46FB07A-1377-422e-BCF1-A9E0EE0A8B9D}",
        AppliesTo = EntityPropertyType.Int64, 
        ResourceName="Int64GeneratorName",
        ParametersType=typeof(Int64GeneratorParameters))]
    public class Int64Generator : BaseGenerator {

        private long? _SeqValue;

        private bool IsValid(Int64GeneratorParameters @params) {
            return @params.High >= @params.Low;
        }

        public override bool IsValid() {
            var p = Parameters.As<Int64GeneratorParameters>();
            if (!IsValid(p)) {
                Error = Properties.Resources.MinValueIsGreaterThanMaxValue;
                return false;
            }
            return true;
        }

        public override void Reset() {
            base.Reset();
            _SeqValue = null;
        }

        public override object Next() {
            var p = Parameters.As<Int64GeneratorParameters>();
            if (!IsValid(p)) {
                return null;
            }

            if (p.IsSequential) {
                // The first value is High for a negative step and Low otherwise; a zero step keeps
                // returning Low.
                _SeqValue = _SeqValue ?? (p.Increment < 0 ? p.High : p.Low);
                long next = _SeqValue.Value;
                _SeqValue += (short)p.Increment;

                if (p.Increment > 0) {
                    // Low 1, High 10, step 3 gives 1, 4, 7, 10; the next value 13 becomes 13 - 10
                    // + 1 - 1 = 3.
                    while (_SeqValue.Value > p.High) {
                        _SeqValue = _SeqValue.Value - p.High + p.Low - 1;
                    }
                } else {
                    // Downward wrap: Low 1, High 10, step -2 runs 10, 8, 6, 4, 2, then 0 becomes
                    // 11 - (1 - 0) = 10.
                    while (_SeqValue.Value < p.Low) {
                        _SeqValue = (p.High + 1) - (p.Low - _SeqValue);
                    }
                }
                return next;
            }

            var d = (ulong)(p.High - p.Low);
            // NextDouble is below 1, so the offset runs from 0 to d and results run from Low to
            // High inclusive. The offset is never negative, so truncation rounds it down.
            ulong offset = Math.Min((ulong)(Random.NextDouble() * ((double)d + 1)), d);
            long n = p.Low + (long)offset;
            return n;
        }
    }
}
