/*
 * Describes a rule's name, filter and action as strings for a property grid, grouped under
 * "General" with Name as the default property. Only code in the same assembly can set the values.
 * The grid shows the fixed component name "Rule" and the runtime class name.
 */
using System.ComponentModel;
using VSXtra.Selection;

namespace TalraRo.AzureXplorer.Metadata
{
    [DefaultProperty("Name")]
    public class ServiceBusRuleMetadata : CustomTypeDescriptorBase
    {
        #region Properties

        [Category("General")]
        [DisplayName("Name")]
        [Description("Rule name.")]
        public string Name { get; internal set; }

        [DisplayName("Filter expression")]
        [Category("General")]
        [Description("Rule filter expression.")]
        public string Filter { get; internal set; }

        [Description("Rule action.")]
        [DisplayName("Action expression")]
        [Category("General")]
        public string Action { get; internal set; }


        /// <summary>
        /// Fixed label for every instance, whatever rule it holds.
        /// </summary>
        protected override string ComponentName
        {
            get { return "Rule"; }
        }

        protected override string ClassName
        {
            get
            {
                // Uses the runtime type, so a derived class reports its own name rather than this
                // one.
                var type = GetType();
                return type.Name;
            }
        }

        #endregion
    }
}
