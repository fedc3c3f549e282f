/*
 * Exercises WebsiteDB against the server started by StandIn. Each test adds its own rows under
 * distinct names, reads them back by name or ID, and checks the affected-row counts from Insert,
 * Update and Delete. The last test points the connection variable at an unreachable port, expects
 * null results and zero counts, and then restores the old setting.
 */
using System;
using RssOrm;
using Xunit;

namespace Tests
{
    public class WebsiteDBTests : IClassFixture<StandIn>
    {
        /// <summary>
        /// xUnit builds a new test class instance for each fact, so every test gets its own
        /// WebsiteDB.
        /// </summary>
        WebsiteDB db = new WebsiteDB();

        /// <summary>
        /// Expects exactly one affected row, then reads the row back by name to obtain the
        /// WebsiteID the database assigned.
        /// </summary>
        Website Add(string name)
        {
            Assert.Equal(1, db.Insert(new Website { Name = name, LogoLink = "logo", Link = "link" }));
            return db.SelectByName(name)[0];
        }

        [Fact]
        public void InsertStoresNullFieldsAsEmpty()
        {
            // Only Name is set, so LogoLink and Link go in as null.
            Assert.Equal(1, db.Insert(new Website { Name = "Bare" }));

            Website stored = db.SelectByName("Bare")[0];
            Assert.Equal("", stored.LogoLink);
            Assert.Equal("", stored.Link);
        }

        [Fact]
        public void SelectByNameMatchesExactNameAndNullGivesEmptyList()
        {
            Website added = Add("Haaretz");

            Assert.Equal(added.WebsiteID, Assert.Single(db.SelectByName("Haaretz")).WebsiteID);
            // A prefix of a stored name gives no match, unlike Websites.SelectByName, which keeps
            // prefix matches.
            Assert.Empty(db.SelectByName("Haar"));
            Assert.Empty(db.SelectByName(null));
        }

        [Fact]
        public void SelectByIDFindsRowByStringIdAndNullForUnknown()
        {
            Website added = Add("Maariv");

            Website found = db.SelectByID(added.WebsiteID.ToString());
            Assert.Equal("Maariv", found.Name);
            Assert.Equal("logo", found.LogoLink);
            Assert.Equal("link", found.Link);
            // An ID with no row gives null rather than an exception.
            Assert.Null(db.SelectByID("999999"));
        }

        [Fact]
        public void UpdateRewritesRowAndGivesZeroForUnknownId()
        {
            Website website = Add("Old");
            website.Name = "New";
            website.LogoLink = "new logo";
            website.Link = "new link";

            Assert.Equal(1, db.Update(website));
            Website found = db.SelectByID(website.WebsiteID.ToString());
            Assert.Equal("New", found.Name);
            Assert.Equal("new logo", found.LogoLink);
            Assert.Equal("new link", found.Link);
            // An object whose ID has no row gives zero affected rows.
            Assert.Equal(0, db.Update(new Website { WebsiteID = 999999 }));
        }

        [Fact]
        public void DeleteRemovesRow()
        {
            Website website = Add("Gone");

            Assert.Equal(1, db.Delete(website));
            Assert.Null(db.SelectByID(website.WebsiteID.ToString()));
        }

        [Fact]
        public void FailedConnectionGivesNullAndZero()
        {
            string setting = Environment.GetEnvironmentVariable("RSSDB_CONNECTION");
            // Port 1 with a one-second timeout makes the connection fail quickly.
            Environment.SetEnvironmentVariable("RSSDB_CONNECTION", "Data Source=127.0.0.1,1;Connect Timeout=1");
            try
            {
                WebsiteDB unreachable = new WebsiteDB();
                Assert.Null(unreachable.SelectAll());
                Assert.Null(unreachable.SelectByID("6"));
                Assert.Equal(0, unreachable.Insert(new Website()));
            }
            finally
            {
                // Restores the fixture's setting even when an assertion fails, so later tests
                // still reach the server.
                Environment.SetEnvironmentVariable("RSSDB_CONNECTION", setting);
            }
        }
    }
}
