using System;
using RssOrm;

namespace Test
{
    class Program
    {
        static void Main(string[] args)
        {
            // The first argument picks the job: insert, select, or none for the removal.
            if (args.Length > 0 && args[0] == "insert")
                Insert();
            else if (args.Length > 0 && args[0] == "select")
                Select();
            else
                Delete();
        }
        public static void Insert()
        {
            WebsiteDB db= new WebsiteDB();
            Website web = new Website();
            web.Name = "YNET";
            web.Link = "http://www.ynet.co.il";
            web.LogoLink = "http://www.ynet.co.il/images/CENTRAL_logo.gif";
            db.Insert(web);

            // Each site gets a fresh Website object rather than reusing the one already passed to
            // Insert.
            web = new Website();
            web.Name = "Walla";
            web.Link = "http://www.walla.co.il";
            web.LogoLink = " http://msc.wcdn.co.il/archive/1459067-35.jpg";
            db.Insert(web);

            web = new Website();
            web.Name = "CNN";
            web.Link = "http://www.cnn.com";
            web.LogoLink = " http://msc.wcdn.co.il/archive/1459067-35.jpg";
            db.Insert(web);

        }
        /// <summary>
        /// Prints one stored site name per line.
        /// </summary>
        public static void Select()
        {
            WebsiteDB db = new WebsiteDB();
            Websites webs=db.SelectAll();
            foreach (Website web in webs)
            {
                Console.WriteLine(web.Name);
            }
        }
        public static void Delete()
        {
            WebsiteDB db = new WebsiteDB();
            // The identifier is passed as the string "6", and the record it returns is what gets
            // removed; without such a record nothing is removed.
            Website website = db.SelectByID("6");
            if (website != null)
                db.Delete(website);
        }
    }
}
