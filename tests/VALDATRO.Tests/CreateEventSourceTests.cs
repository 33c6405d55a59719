using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace VALDATRO.Tests
{
    public class CreateEventSourceTests
    {
        /// <summary>
        /// Also used by the other test classes to find files under the repository root.
        /// </summary>
        internal static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../"));
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own state file and event
        /// log.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        // One run of the tool, as a user starts it, on this test's own state file and event log.
        private string Run(params string[] args)
        {
            // Arguments are joined with spaces and not quoted, so an argument holding a space
            // would reach the tool as two.
            ProcessStartInfo start = new ProcessStartInfo("mono", Root + "002_VALDATROCreateEventSource/src/Source/VALDATRO.CreateEventSource/bin/Debug/net48/VALDATRO.CreateEventSource.exe " + string.Join(" ", args));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            // Keeps the event log as files under the test folder; the area removal test checks its
            // source folder there.
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + this.folder + "/eventlog";
            start.EnvironmentVariables["SP_STATE_FILE"] = this.folder + "/state.xml";
            using (Process process = Process.Start(start))
            {
                // Expected listings are written with \n only.
                string output = process.StandardOutput.ReadToEnd().Replace("\r", string.Empty);
                // Output is read to the end first; waiting for exit while the pipe is full could
                // hang both processes.
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void AddThenSearchShowsAreaCategoryAndSource()
        {
            this.Run("ADD", "http://localhost/", "VALDATRO", "Webpart");
            string listing = this.Run("SEARCH", "http://localhost/");
            Assert.Contains("Event Log: Area Name = VALDATRO; Exist = True\nSP: Area Name = VALDATRO; Category Count = 1\n\tCategory[0] Name = Webpart\n", listing);
        }

        [Fact]
        public void AddOfASecondCategoryKeepsTheFirst()
        {
            this.Run("ADD", "http://localhost/", "VALDATRO", "Webpart");
            // The lower-case area name must match the existing VALDATRO area, so one area with two
            // categories is expected.
            string listing = this.Run("ADD", "http://localhost/", "valdatro", "Timer");
            Assert.Contains("SP: Area Name = VALDATRO; Category Count = 2\n\tCategory[0] Name = Webpart\n\tCategory[1] Name = Timer\n", listing);
        }

        [Fact]
        public void RemoveOfACategoryKeepsTheArea()
        {
            this.Run("ADD", "http://localhost/", "VALDATRO", "Webpart");
            this.Run("ADD", "http://localhost/", "VALDATRO", "Timer");
            // The category name also matches regardless of case.
            string listing = this.Run("REMOVE", "http://localhost/", "VALDATRO", "webpart");
            Assert.Contains("Exist = True\nSP: Area Name = VALDATRO; Category Count = 1\n\tCategory[0] Name = Timer\n", listing);
        }

        [Fact]
        public void RemoveOfAnAreaRemovesItsEventSource()
        {
            this.Run("ADD", "http://localhost/", "VALDATRO", "Webpart");
            this.Run("ADD", "http://localhost/", "Other", "Timer");
            string listing = this.Run("REMOVE", "http://localhost/", "VALDATRO");
            Assert.DoesNotContain("VALDATRO", listing);
            Assert.Contains("Area Name = Other; Exist = True", listing);
            Assert.False(Directory.Exists(this.folder + "/eventlog/Application/VALDATRO"));
        }

        [Fact]
        public void WrongArgumentsGiveParametersError()
        {
            // A missing URL and an unknown command both give only this message.
            Assert.Equal("Parameters Error.\n", this.Run("SEARCH"));
            Assert.Equal("Parameters Error.\n", this.Run("LIST", "http://localhost/"));
        }
    }
}
