/*
 * Builds one filter set from several conditions joined by an operator and writes it to the
 * pipeline. ProcessRecord unwraps each condition from its PSObject, parses the operator text into
 * Filters.FilterSetOperator, and hands both to a Filters instance made for the given filter type.
 * Any exception from these steps is written as a non-terminating error record.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;

namespace VALDATRO.UserProfileFilters.PowerShell
{
    [Cmdlet(VerbsCommon.Get, "FilterSet")]
    public class GetFilterSet : PSCmdlet
    {
        [Parameter(Mandatory = true, Position = 0, HelpMessage = "Specify 'user' if you want to create a user-related filter. Specify 'group' if you want to create a group-related filter.")]
        public string FilterType { get; set; }

        [Parameter(Mandatory = true, Position = 1, HelpMessage = "Operator used to combine the different conditions. Possible values: 'or', 'and'")]
        public string Operator { get; set; }

        [Parameter(Mandatory = true, Position = 2, HelpMessage = "Conditions to combine in a single filter. Don't mix user-related conditions with group-related conditions!")]
        public object[] Conditions { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                var filters = new Filters(FilterType);
                var conditions = new List<object>();
                // Each element is cast to PSObject and its BaseObject is kept; an element that is
                // not a PSObject makes the cast throw, and the catch below reports it.
                foreach (var filter in Conditions)
                {
                    conditions.Add(((PSObject)filter).BaseObject);
                }
                WriteObject(filters.GenerateFilterSetForConditions(conditions, GetOperatorEnum()));
            }
            catch (Exception e)
            {
                WriteError(new ErrorRecord(e, "0", ErrorCategory.NotSpecified, this));
            }
        }

        private Filters.FilterSetOperator GetOperatorEnum()
        {
            // The parse ignores case, so text that differs from a member name only in case still
            // matches; an unknown name makes Enum.Parse throw ArgumentException.
            if (string.IsNullOrEmpty(Operator))
                throw new ArgumentNullException("Operator is null");

            return (Filters.FilterSetOperator)Enum.Parse(typeof(Filters.FilterSetOperator), this.Operator, true);
        }
    }
}
