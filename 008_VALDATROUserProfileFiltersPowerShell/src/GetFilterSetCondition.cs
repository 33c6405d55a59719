/*
 * Creates a single filter condition on a profile connection from an attribute name, an operator
 * and a value, and writes it to the pipeline. ConditionType selects the Filters instance. The
 * operator text is parsed case-insensitively into Filters.FilterOperator, and
 * CreateFilterSetCondition builds the result from these inputs. Argument errors and other failures
 * are written as non-terminating error records with different ids.
 */
using System;
using System.Management.Automation;
using Microsoft.Office.Server.UserProfiles;

namespace VALDATRO.UserProfileFilters.PowerShell
{
    [Cmdlet(VerbsCommon.Get, "FilterSetCondition")]
    public class GetFilterSetCondition : PSCmdlet
    {
        [Parameter(Mandatory = true, Position = 0, HelpMessage = "Userprofile connection to create the rule on")]
        public Connection Connection { get; set; }

        [Parameter(Mandatory = true, Position = 1, HelpMessage = "Specify 'user' if you want to create user-related conditions. Specify 'group' if you want to create group-related conditions.")]
        public string ConditionType { get; set; }

        [Parameter(Mandatory = true, Position = 2, HelpMessage = "Attribute on which you want to create a rule")]
        public string Attribute { get; set; }

        [Parameter(Mandatory = true, Position = 3, HelpMessage = "Operator to use in the filter rule")]
        public string Operator { get; set; }

        [Parameter(Mandatory = true, Position = 4, HelpMessage = "Attribute-value to filter on")]
        public string Value { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // The Filters constructor runs before GetOperatorEnum, so a failure on
                // ConditionType is reported before any operator problem.
                var filters = new Filters(this.ConditionType);
                WriteObject(filters.CreateFilterSetCondition(Connection, Attribute, this.GetOperatorEnum(), Value));
            }
            catch (ArgumentException e) 
            {
                // ArgumentNullException from an empty operator and ArgumentException from an
                // unknown operator name both derive from ArgumentException, so both end up here
                // with id "1" and InvalidArgument.
                WriteError(new ErrorRecord(e, "1", ErrorCategory.InvalidArgument, this));
            }
            catch (Exception e)
            {
                // Every other exception gets id "0" and NotSpecified.
                WriteError(new ErrorRecord(e, "0", ErrorCategory.NotSpecified, this));
            }
        }

        private Filters.FilterOperator GetOperatorEnum()
        {
            // This is the same case-insensitive parse as for filter sets, but against
            // FilterOperator, whose names Get-FilterSetConditionOperators lists.
            if (string.IsNullOrEmpty(Operator))
                throw new ArgumentNullException("Operator is null");

            return (Filters.FilterOperator)Enum.Parse(typeof(Filters.FilterOperator), this.Operator, true);
        }
    }
}
