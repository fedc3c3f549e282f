/*
 * Runs the built program as a child process through dotnet and checks both what it prints and what
 * it leaves in the database, read back through WebsiteDB. The child inherits the RSSDB_CONNECTION
 * variable set by the StandIn fixture, so it uses the same server as the assertions.
 */
using System;
using System.Diagnostics;
using RssOrm;
using Xunit;

namespace Tests
{
    public class ProgramTests : IClassFixture<StandIn>
    {
        /// <summary>
        /// Reads all output before WaitForExit so a child that fills the redirected pipe cannot
        /// block both processes, and fails the test on any nonzero exit code.
        /// </summary>
        static string Run(string argument)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "Test.dll " + argument);
            start.WorkingDirectory = AppContext.BaseDirectory;
            start.RedirectStandardOutput = true;
            using (Process program = Process.Start(start))
            {
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                Assert.Equal(0, program.ExitCode);
                return output;
            }
        }

        [Fact]
        public void InsertThenSelectPrintsTheSites()
        {
            Run("insert");
            // Only the end of the output is checked, so anything printed before these three names
            // does not affect the result.
            Assert.EndsWith("YNET\nWalla\nCNN\n", Run("select"));
        }

        [Fact]
        public void StartWithNoArgumentRemovesSiteSix()
        {
            // Repeats the insert run until the table holds six or more rows, so a row with ID 6
            // can be expected.
            while (new WebsiteDB().SelectAll().Count < 6)
                Run("insert");
            Assert.NotNull(new WebsiteDB().SelectByID("6"));

            Run("");

            Assert.Null(new WebsiteDB().SelectByID("6"));
            Assert.Equal(5, new WebsiteDB().SelectAll().Count);
            // Runs the no-argument mode again after the checks; its effect is not asserted.
            Run("");
        }
    }
}
