/*
 * Lists the attribute names available on a user profile connection, writing each one as a separate
 * string to the pipeline. The mandatory switch picks the User or Group parameter set.
 * ProcessRecord maps that set to the kind string "user" or "group" and passes it with the
 * connection to DSMLHelper.GetAttributeNames.
 */
using System.Collections.Generic;
using System.Management.Automation;
using Microsoft.Office.Server.UserProfiles;

namespace VALDATRO.UserProfileFilters.PowerShell
{
    /// <summary>
    /// DefaultParameterSetName makes User the set PowerShell falls back to when the bound
    /// parameters do not decide between the two sets.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "FilterAttributes", DefaultParameterSetName = "User")]
    public class GetFilterAttributes : PSCmdlet
    {
        private bool _user = false;
        private bool _group = false;

        /// <summary>
        /// Connection is declared in both sets, so it binds at position 0 whichever switch follows
        /// it.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = "User", HelpMessage = "User profile connection for which you want to list all available attributes")]
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = "Group", HelpMessage = "User profile connection for which you want to list all available attributes")]
        public Connection Connection { get; set; }

        [Parameter(Position = 1, Mandatory = true, ParameterSetName = "User", HelpMessage = "Use this switch if you want to get all available user-related attributes.")]
        public SwitchParameter User
        {
            get { return _user; }
            set { _user = value; }
        }

        [Parameter(Position = 1, Mandatory = true, ParameterSetName = "Group", HelpMessage = "Use this switch if you want to get all available group-related attributes.")]
        public SwitchParameter Group
        {
            get { return _group; }
            set { _group = value; }
        }

        protected override void ProcessRecord()
        {
            DSMLHelper dsml = new DSMLHelper();
            
            List<string> attributeNames = null;

            // The kind is chosen from the bound parameter set, not from the switch values; any set
            // other than Group, including User, asks for user attributes.
            switch (ParameterSetName)
            {
                case "Group":
                    attributeNames = dsml.GetAttributeNames(Connection, "group");
                    break;
                default:
                    attributeNames = dsml.GetAttributeNames(Connection, "user");
                    break;
            }

            // A null list writes nothing and raises no error.
            if (attributeNames != null)
            {
                foreach (string attribName in attributeNames)
                {
                    WriteObject(attribName);
                }
            }
        }
    }
}
