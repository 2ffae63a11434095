/*
 * Produces DateTime values between Low and High, either stepping by a fixed number of minutes with
 * wrap-around or drawn at random. Next checks the parameters again on each call and returns null
 * if they fail, while the public IsValid also stores the message in Error. The sequential position
 * lives in _SeqValue until Reset clears it.
 */
using System;

using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Gen
{
    [GeneratorDescription(Guid = "{14F23EA3-7C4A-471b-B5D6-B7EE81E14A57}",
      AppliesTo = EntityPropertyType.DateTime,
      ResourceName = "DateTimeGeneratorName",
      ParametersType = typeof(DateTimeGeneratorParameters))]
    class DateTimeGenerator : BaseGenerator
    {
        /// <summary>
        /// Any Low earlier than this fails validation.
        /// </summary>
        static readonly DateTime MinDateTime = new DateTime(1753, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Value the next sequential call returns; null restarts the sequence from one end of the
        /// range.
        /// </summary>
        DateTime? _SeqValue;

        bool IsValid(DateTimeGeneratorParameters @params)
        {
            string errorMessage;

            return IsValid(@params, out errorMessage);
        }

        bool IsValid(DateTimeGeneratorParameters @params, out string errorMessage)
        {
            if (@params.Low < MinDateTime)
            {
                errorMessage = Properties.Resources.InvalidMinDateTimeValue;
                return false;
            }

            // Equal Low and High pass, giving a one-value range.
            if (@params.High < @params.Low)
            {
                errorMessage = Properties.Resources.MinValueIsGreaterThanMaxValue;
                return false;
            }

            errorMessage = null;
            return true;
        }

        public override bool IsValid()
        {
            var @params = Parameters.As<DateTimeGeneratorParameters>();

            string errorMessage;
            if (!IsValid(@params, out errorMessage))
            {
                Error = errorMessage;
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
            var @params = Parameters.As<DateTimeGeneratorParameters>();

            // Invalid parameters yield null here without setting Error.
            if (!IsValid(@params)) return null;

            if (@params.IsSequential)
            {
                if (!_SeqValue.HasValue)
                    _SeqValue = (@params.Increment < 0) ? @params.High : @params.Low;

                DateTime val = _SeqValue.Value;
                // Increment counts minutes: 10,000,000 ticks per second times 60 is 600,000,000
                // ticks per minute.
                long nextVal = val.Ticks + ((10L * 1000 * 1000) * 60 * @params.Increment);

                if (@params.High.Ticks == @params.Low.Ticks)
                    nextVal = @params.Low.Ticks;
                else if (@params.Increment > 0)
                {
                    // Overshoot carries over from Low: with Low 0:00, High 0:10 and Increment 3,
                    // values run 0:00, 0:03, 0:06, 0:09, then 0:12 becomes 0:02.
                    while (nextVal > @params.High.Ticks)
                        nextVal = (nextVal - @params.High.Ticks) + @params.Low.Ticks;
                }
                else
                {
                    // An Increment of zero lands here and repeats the same value forever.
                    while (nextVal < @params.Low.Ticks)
                        nextVal = @params.High.Ticks - (@params.Low.Ticks - nextVal);
                }

                _SeqValue = new DateTime(nextVal);
                return val;
            }
            else
            {
                long delta = @params.High.Ticks - @params.Low.Ticks;
                double r = Random.NextDouble();

                // Since r is in [0,1), the result lies between Low and High; new DateTime(ticks)
                // has Unspecified Kind.
                return new DateTime(Convert.ToInt64(r * delta + @params.Low.Ticks));
            }
        }
    }
}
