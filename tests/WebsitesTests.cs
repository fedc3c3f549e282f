/*
 * Checks the in-memory Websites list helpers without a database, using Of to build lists of
 * Website objects that hold only names.
 */
using System.Linq;
using RssOrm;
using Xunit;

namespace Tests
{
    public class WebsitesTests
    {
        static Websites Of(params string[] names)
        {
            Websites websites = new Websites();
            websites.AddRange(names.Select(name => new Website { Name = name }));
            return websites;
        }

        [Fact]
        public void OrderByNameSortsAndEmptyGivesNull()
        {
            Assert.Equal(new[] { "CNN", "Walla", "YNET" }, Of("YNET", "CNN", "Walla").OrderByName().Select(w => w.Name));
            // An empty list gives null, not an empty sequence.
            Assert.Null(Of().OrderByName());
        }

        [Fact]
        public void SelectByNameKeepsCaseSensitivePrefixAndEmptyGivesNull()
        {
            // With prefix Wall, lowercase walla and YNET are dropped, and Walla stays ahead of
            // Wall in input order.
            Assert.Equal(new[] { "Walla", "Wall" }, Of("Walla", "walla", "YNET", "Wall").SelectByName("Wall").Select(w => w.Name));
            Assert.Null(Of().SelectByName("Wall"));
        }
    }
}
