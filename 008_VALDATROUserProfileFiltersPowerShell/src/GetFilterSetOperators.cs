/*
 * Writes each member name of Filters.FilterSetOperator to the pipeline as a string, listing the
 * values GetFilterSet accepts, case-insensitively, for its Operator parameter.
 */
using System;
using System.Management.Automation;
using Microsoft.Office.Server.UserProfiles;

namespace VALDATRO.UserProfileFilters.PowerShell
{
    [Cmdlet(VerbsCommon.Get, "FilterSetOperators")]
    public class GetFilterSetOperators : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            string[] operators = Enum.GetNames(typeof(Filters.FilterSetOperator));

            foreach (string oper in operators)
            {
                WriteObject(oper);
            }
        }
    }
}
