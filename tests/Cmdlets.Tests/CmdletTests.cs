using System;
using System.IO;
using System.Linq;
using System.Management.Automation;
using Xunit;

namespace Cmdlets.Tests
{
    public class CmdletTests
    {
        /// <summary>
        /// Climbs five folders from the test output folder
        /// (tests/Cmdlets.Tests/bin/Debug/&lt;framework&gt;/) to the repository root; BaseDirectory
        /// ends in a separator, so plain concatenation works.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../"));

        // Runs a script after importing the built module and making a connection $c on the sample DSML schema.
        private static PowerShell Run(string script)
        {
            // Set before the script runs so the imported module can read it; the variable is
            // process-wide, so every test in the process shares it.
            Environment.SetEnvironmentVariable("UPSYNC_ASSEMBLY_PATH", Root + "stubs/Synchronization/bin/Debug/netstandard2.0/Microsoft.Office.Server.UserProfiles.Synchronization.dll");
            string module = Root + "008_VALDATROUserProfileFiltersPowerShell/src/bin/Debug/netstandard2.0/";
            PowerShell ps = PowerShell.Create(System.Management.Automation.Runspaces.InitialSessionState.CreateDefault2());
            // Paths sit inside single-quoted PowerShell strings, so a root path holding a single
            // quote would break the script.
            ps.AddScript("Import-Module '" + module + "VALDATRO.UserProfileFilters.PowerShell.dll'\n"
                + "$null = [Reflection.Assembly]::LoadFrom('" + module + "Microsoft.Office.Server.UserProfiles.dll')\n"
                + "$c = [Microsoft.Office.Server.UserProfiles.Connection]::new('" + Root + "008_VALDATROUserProfileFiltersPowerShell/sample-dsml.xml')\n" + script);
            return ps;
        }

        private static string[] Strings(string script)
        {
            // Errors go to the error stream and are not thrown, so this returns only the output
            // objects.
            return Run(script).Invoke().Select(o => o.ToString()).ToArray();
        }

        private static PSObject Single(string script)
        {
            // Throws unless the script writes exactly one object.
            return Run(script).Invoke().Single();
        }

        [Fact]
        public void OperatorsAreListed()
        {
            Assert.Equal(new[] { "And", "Or" }, Strings("Get-FilterSetOperators"));
            string[] conditionOperators = Strings("Get-FilterSetConditionOperators");
            // The 16 ExclusionFilterOperator values plus two more; True, rewritten in the test
            // below, is one of them.
            Assert.Equal(18, conditionOperators.Length);
            Assert.Contains("Is_present", conditionOperators);
        }

        [Fact]
        public void AttributesOfUserAndGroup()
        {
            // Attribute order follows the class definitions in the sample DSML file.
            Assert.Equal(new[] { "sAMAccountName", "department", "userAccountControl", "memberOf" }, Strings("Get-FilterAttributes $c -User"));
            Assert.Equal(new[] { "cn", "groupType" }, Strings("Get-FilterAttributes $c -Group"));
        }

        [Fact]
        public void ConditionOnIntegerAttributeIsNumeric()
        {
            PSObject condition = Single("Get-FilterSetCondition $c user userAccountControl Bit_on 2");
            Assert.Equal("userAccountControl Bit_on '2'", condition.ToString());
            Assert.True((bool)condition.Properties["IsNumeric"].Value);
            Assert.False((bool)Single("Get-FilterSetCondition $c user department Equals Sales").Properties["IsNumeric"].Value);
        }

        [Fact]
        public void PresenceAndBooleanOperatorsRewriteTheCondition()
        {
            // Is_present drops the given value, and True becomes Equals 'true' whatever value
            // follows it.
            Assert.Equal("department Is_present ''", Single("Get-FilterSetCondition $c user department Is_present Sales").ToString());
            Assert.Equal("department Equals 'true'", Single("Get-FilterSetCondition $c user department True x").ToString());
        }

        [Fact]
        public void UnknownOperatorIsAnInvalidArgument()
        {
            PowerShell ps = Run("Get-FilterSetCondition $c user department Foo x");
            // The error is non-terminating: no output and one InvalidArgument record, rather than
            // an exception.
            Assert.Empty(ps.Invoke());
            Assert.Equal(ErrorCategory.InvalidArgument, ps.Streams.Error.Single().CategoryInfo.Category);
        }

        [Fact]
        public void ConditionsCombineWithAndOr()
        {
            string conditions = "$a = Get-FilterSetCondition $c user department Equals Sales; $b = Get-FilterSetCondition $c user userAccountControl Bit_on 2\n";
            PSObject or = Single(conditions + "Get-FilterSet user Or @($a, $b)");
            Assert.Equal("Or", or.Properties["Operator"].Value);
            Assert.Equal("user", or.Properties["ObjectType"].Value);
            Assert.Equal(2, ((System.Collections.IList)or.Properties["Conditions"].Value).Count);
            // A lower-case "and" is accepted and comes back as "And".
            Assert.Equal("And", Single(conditions + "Get-FilterSet user and @($a)").Properties["Operator"].Value);
        }

        [Fact]
        public void ExclusionFilterIsSetOnTheConnection()
        {
            string[] filters = Strings("$u = Get-FilterSet user Or @(Get-FilterSetCondition $c user department Equals Sales)\n"
                + "$g = Get-FilterSet group And @(Get-FilterSetCondition $c group cn Starts_with Test)\n"
                + "Set-ExclusionFilter $c $u $g\n$c.ExclusionFilters | ForEach-Object { $_.ObjectType + ': ' + $_.Conditions[0] }");
            Assert.Equal(new[] { "user: department Equals 'Sales'", "group: cn Starts_with 'Test'" }, filters);

            // The error does not stop the script, so the null check after the semicolon still
            // writes its result.
            PowerShell ps = Run("Set-ExclusionFilter $c; $null -eq $c.ExclusionFilters");
            Assert.True((bool)ps.Invoke().Single().BaseObject);
            Assert.Contains("Provide at least 1 filter object", ps.Streams.Error.Single().Exception.Message);
        }
    }
}
