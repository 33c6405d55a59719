/*
 * Writes each member name of Filters.FilterOperator to the pipeline as a string, listing the
 * values GetFilterSetCondition accepts for its Operator parameter.
 */
using System;
using System.Management.Automation;
using Microsoft.Office.Server.UserProfiles;

namespace VALDATRO.UserProfileFilters.PowerShell
{
    [Cmdlet(VerbsCommon.Get, "FilterSetConditionOperators")]
    public class GetFilterSetConditionOperators : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            string[] operators = Enum.GetNames(typeof(Filters.FilterOperator));

            foreach (string oper in operators)
            {
                WriteObject(oper);
            }
        }
    }
}
