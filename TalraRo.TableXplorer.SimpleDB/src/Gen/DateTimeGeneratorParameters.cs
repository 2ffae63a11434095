/*
 * Date range settings for the date/time generator, defaulting to the past year.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    using DateTime = System.DateTime;

    internal class DateTimeGeneratorParameters : MinMaxGeneratorParameters<DateTime>
    {
        public DateTimeGeneratorParameters()
        {
            // Date drops the time, so High is today at midnight and Low the same day one year
            // earlier; High is set first because Low is derived from it.
            this.High = DateTime.Now.Date;
            this.Low = this.High.AddYears(-1);
        }

        public override Type GetGeneratorType()
        {
            return typeof(DateTimeGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof(DateTimeDesigner);
        }
    }
}
