using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace VALDATRO.Tests
{
    public class HostSiteTests
    {
        /// <summary>
        /// The running host site keeps its event log, trace file and state here, and they persist
        /// between runs.
        /// </summary>
        private static readonly string SiteFolder = CreateEventSourceTests.Root + ".site/";

        private static int Count(string folder, string text)
        {
            // Counts hits in all files: splitting "a x b x" on "x" gives three pieces, so two
            // hits.
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Sum(f => File.ReadAllText(f).Split(new[] { text }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void LogToOperationsWritesAnEventLogEntry()
        {
            // Counted before and after because earlier runs leave entries behind.
            int before = Count(SiteFolder + "eventlog", "dit is een test");
            new WebForm("Default.aspx").Click("LogToOperations");
            Assert.Equal(before + 1, Count(SiteFolder + "eventlog", "dit is een test"));
        }

        [Fact]
        public void TraceToDeveloperWritesATraceLine()
        {
            // A trace file that does not exist yet counts as zero hits.
            Func<int> count = () => File.Exists(SiteFolder + "trace.log") ? File.ReadAllText(SiteFolder + "trace.log").Split(new[] { "VALDATRO/Webpart; EventId: 2159; dit is een test" }, StringSplitOptions.None).Length - 1 : 0;
            int before = count();
            new WebForm("Default.aspx").Click("TraceToDeveloper");
            Assert.Equal(before + 1, count());
        }

        private static HttpStatusCode Send(string method, string userAgent)
        {
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), WebForm.Site + "Default.aspx");
            request.Headers.TryAddWithoutValidation("User-Agent", userAgent);
            return WebForm.Client.SendAsync(request).Result.StatusCode;
        }

        [Fact]
        public void AnonymousOfficeOptionsGetNotFound()
        {
            // Only OPTIONS from an Office user agent gets 404; a browser agent or a GET still
            // reaches the page.
            Assert.Equal(HttpStatusCode.NotFound, Send("OPTIONS", "Microsoft Office Word 2014"));
            Assert.NotEqual(HttpStatusCode.NotFound, Send("OPTIONS", "Mozilla/5.0"));
            Assert.Equal(HttpStatusCode.OK, Send("GET", "Microsoft Office Word 2014"));
        }
    }
}
