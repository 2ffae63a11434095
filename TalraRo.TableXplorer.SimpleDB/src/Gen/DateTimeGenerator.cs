using System;



namespace TalraRo.TableXplorer.SimpleDB.Gen {
    [GeneratorDescription(
        Guid = "{14F23EA3-7C4A-471b-B5D6-B7EE81E14A57}", 
        ResourceName = "DateTimeGeneratorName",
        ParametersType = typeof(DateTimeGeneratorParameters)
    )]
    internal class DateTimeGenerator : BaseGenerator {
        /// <summary>
        /// Any Low earlier than this fails validation.
        /// </summary>
        private static readonly DateTime MinDateTime = new DateTime(1753, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private DateTime? m_seqValue;

        private bool IsValid(DateTimeGeneratorParameters @params) {
            string errorMessage;
            return IsValid(@params, out errorMessage);
        }

        private bool IsValid(DateTimeGeneratorParameters @params, out string errorMessage) {
            if (@params.Low < MinDateTime) {
                errorMessage = Properties.Error.InvalidMinDateTimeValue;
                return false;
            }
            if (@params.High < @params.Low) {
                errorMessage = Properties.Error.MinValueIsGreaterThanMaxValue;
                return false;
            }

            errorMessage = null;
            return true;
        }

        public override bool IsValid() {
            var p = Parameters.As<DateTimeGeneratorParameters>();

            string errorMessage;
            if (!IsValid(p, out errorMessage)) {
                Error = errorMessage;
                return false;
            }
            return true;
        }

        public override void Reset() {
            base.Reset();
            m_seqValue = null;
        }
    
        public override string Next() {
            var p = Parameters.As<DateTimeGeneratorParameters>();
            // Invalid parameters give null here. Only IsValid() fills in Error.
            if (!IsValid(p))
                return null;

            if (p.IsSequential) {
                if (m_seqValue == null)
                    m_seqValue = p.Increment < 0 ? p.High : p.Low;
                var value = m_seqValue.Value;

                // Increment is in minutes: 600000000 ticks make 60 s. For example, with Low 10:00,
                // High 10:30 and step 20, the values are 10:00, 10:20, then 10:40 wraps to 10:10.
                // A zero step repeats the same value.
                var ticks = value.Ticks + 600000000L * p.Increment;
                if (p.High.Ticks == p.Low.Ticks)
                    ticks = p.Low.Ticks;
                else if (p.Increment > 0)
                    while (ticks > p.High.Ticks)
                        ticks = ticks - p.High.Ticks + p.Low.Ticks;
                else
                    while (ticks < p.Low.Ticks)
                        ticks = p.High.Ticks - (p.Low.Ticks - ticks);

                m_seqValue = new DateTime(ticks);
                // The value from before the step is returned, so the first call yields the start
                // value.
                return value.ToString("o");
            }

            // This holds the span High minus Low. NextDouble is below 1, so results fall in [Low,
            // High].
            var low = p.High.Ticks - p.Low.Ticks;
            return new DateTime(Convert.ToInt64(Random.NextDouble() * low + p.Low.Ticks)).ToString("o");
        }
    }
}
