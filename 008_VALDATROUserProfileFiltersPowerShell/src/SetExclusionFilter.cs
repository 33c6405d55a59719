/*
 * Applies a user filter, a group filter or both to a profile connection through
 * Filters.SetExclusionFilters. Both filter parameters are optional, but at least one must be
 * supplied. ProcessRecord unwraps each supplied filter from its PSObject and calls the overload
 * that takes one or two filters to match. Failures, including the case with no filter, are written
 * as non-terminating errors.
 */
using System;
using System.Management.Automation;
using Microsoft.Office.Server.UserProfiles;

namespace VALDATRO.UserProfileFilters.PowerShell
{
    [Cmdlet(VerbsCommon.Set, "ExclusionFilter")]
    public class SetExclusionFilter : PSCmdlet
    {
        [Parameter(Mandatory = true, Position = 0, HelpMessage = "Userprofile connection to create the rule on")]
        public Connection Connection { get; set; }

        [Parameter(Mandatory = false, Position = 1, HelpMessage = "Filter containing user-related conditions")]
        public object UserFilter { get; set; }

        [Parameter(Mandatory = false, Position = 2, HelpMessage = "Filter containing group-related conditions")]
        public object GroupFilter { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // Filters is constructed with an empty type string, and only SetExclusionFilters
                // is called on it.
                var filters = new Filters(string.Empty);
                if (UserFilter == null && GroupFilter == null)
                {
                    // This throw is caught below, so a call with neither filter writes an error
                    // record instead of stopping the pipeline.
                    throw new ArgumentNullException("Provide at least 1 filter object");
                }
                else if (UserFilter == null)
                {
                    // When one filter is missing, the other is passed alone; user and group
                    // filters both go to the same single-filter overload.
                    filters.SetExclusionFilters(Connection, ((PSObject)GroupFilter).BaseObject);
                }
                else if (GroupFilter == null)
                {
                    filters.SetExclusionFilters(Connection, ((PSObject)UserFilter).BaseObject);
                }
                else
                {
                    // When both filters are given, the user filter is passed first and the group
                    // filter second.
                    filters.SetExclusionFilters(Connection, ((PSObject)UserFilter).BaseObject, ((PSObject)GroupFilter).BaseObject);
                }
            }
            catch (Exception e)
            {
                WriteError(new ErrorRecord(e, "0", ErrorCategory.NotSpecified, this));
            }
        }
    }
}
