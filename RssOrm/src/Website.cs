/*
 * Plain data holder for one row of the Website table: an integer ID plus name, logo link and link
 * strings, filled and written back by WebsiteDB.
 */
namespace RssOrm
{
    public class Website
    {
        private int website_id;
        private string name;
        private string logoLink;
        private string link;

        /// <summary>
        /// Matches the WebsiteID column; Insert never writes it.
        /// </summary>
        public int WebsiteID
        {
            get { return website_id; }
            set { this.website_id = value; }
        }
        
        public string Name
        {
            get { return name; }
            set { this.name = value; }
        }
        public string LogoLink
        {
            get { return logoLink; }
            set { this.logoLink = value; }
        }
        public string Link
        {
            get { return link; }
            set { this.link = value; }
        }
    }
}
