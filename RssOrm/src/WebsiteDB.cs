/*
 * Reads and writes rows of the Website table in SQL Server, one Website object per row. An
 * instance holds one connection and one command that every public method reuses: it sets the
 * command text, fills parameters, opens the connection, runs, and closes it before returning.
 * Queries go through Select, which opens a reader that CreateModel walks to build a Websites list.
 * Errors are caught inside, so selects return null and writes return zero.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;


namespace RssOrm
{
    public class WebsiteDB
    {
        /// <summary>
        /// Taken from the RSSDB_CONNECTION environment variable when set, otherwise a built-in
        /// string using Windows integrated authentication.
        /// </summary>
        string connectionString = Environment.GetEnvironmentVariable("RSSDB_CONNECTION") ?? "Data Source=dbserver.example\\SQLEXPRESS;" +
                                    "Initial Catalog=RssDB;" +
                                    "Integrated Security=True";

        SqlConnection connection;
        SqlCommand command;
        /// <summary>
        /// Set by Select and read by CreateModel, so CreateModel only works while Select has this
        /// reader open.
        /// </summary>
        SqlDataReader reader;

        public WebsiteDB()
        {
            connection = new SqlConnection(connectionString);
            command = new SqlCommand();
            command.Connection = connection;
        }

        #region Select
        public Websites SelectAll()
        {
            command.CommandText = "SELECT * FROM Website";
            return Select();
        }

        public Websites SelectByName(string name)
        {
            command.CommandText = "SELECT * FROM Website WHERE Name = @Name";
            command.Parameters.Clear();
            // A null name becomes DBNull, and SQL equality with NULL matches no row, so the result
            // is an empty list.
            command.Parameters.AddWithValue("@Name", (object)name ?? DBNull.Value);
            return Select();
        }

        public Website SelectByID(string id)
        {
            command.CommandText = "SELECT * FROM Website WHERE WebsiteID = @WebsiteID";
            command.Parameters.Clear();
            // The ID is passed as a string; SQL Server converts it for the comparison, and text
            // that is not a number makes the query fail, giving null.
            command.Parameters.AddWithValue("@WebsiteID", (object)id ?? DBNull.Value);
            Websites websites = Select();

            // Zero matches, more than one match, or a failed query all give null.
            if (websites != null && websites.Count() == 1)
                return websites[0];

            return null;
        }

        /// <summary>
        /// Uses the text and parameters the caller already put on the shared command; no match
        /// gives an empty Websites list, while any exception gives null.
        /// </summary>
        private Websites Select()
        {
            Websites websites = null;
            try
            {
                command.Connection = connection;
                connection.Open();
                reader = command.ExecuteReader();
                
                websites = CreateModel();               
            }
            catch (Exception)
            {
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                if (connection.State == ConnectionState.Open)
                    connection.Close();
            }

            return websites;
        }
        #endregion

        #region Create model

        private Websites CreateModel()
        {
            Websites websites = new Websites();

            while (reader.Read())
            {
                Website website = new Website();

                // The direct cast throws if WebsiteID is NULL or not an int; Select catches this
                // and returns null for the whole query.
                website.WebsiteID = (int)reader["WebsiteID"];
                // A NULL column becomes an empty string, because DBNull.ToString() returns one.
                website.Name = reader["Name"].ToString();
                website.LogoLink = reader["LogoLink"].ToString();
                website.Link = reader["Link"].ToString();

                websites.Add(website);
            }

            return websites;
        }

        #endregion

        #region Insert
        public int Insert(Website website)
        {
            int rows = 0;
            StringBuilder sb = new StringBuilder();
            // WebsiteID is left out, so the database must supply it; the object's own WebsiteID is
            // ignored and not updated.
            sb.Append("INSERT INTO Website (Name, LogoLink, Link) VALUES (@Name, @LogoLink, @Link) ");
            command.Parameters.Clear();
            // Null strings are stored as empty strings, never as NULL.
            command.Parameters.AddWithValue("@Name", website.Name ?? string.Empty);
            command.Parameters.AddWithValue("@LogoLink", website.LogoLink ?? string.Empty);
            command.Parameters.AddWithValue("@Link", website.Link ?? string.Empty);
            try
            {
                command.CommandText = sb.ToString();
                connection.Open();
                rows = command.ExecuteNonQuery();
            }
            catch (Exception)
            {
            }
            finally
            {
                connection.Close();
            }

            return rows;
        }
        #endregion

        #region Update
        public int Update(Website website)
        {
            int rows = 0;
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE Website SET Name=@Name, LogoLink=@LogoLink, Link =@Link WHERE WebsiteID = @WebsiteID");
            command.Parameters.Clear();
            command.Parameters.AddWithValue("@Name", website.Name ?? string.Empty);
            command.Parameters.AddWithValue("@LogoLink", website.LogoLink ?? string.Empty);
            command.Parameters.AddWithValue("@Link", website.Link ?? string.Empty);
            // Matches on WebsiteID only, so an ID with no row gives 0 and changes nothing.
            command.Parameters.AddWithValue("@WebsiteID", website.WebsiteID);
            try
            {
                command.CommandText = sb.ToString();                
                connection.Open();
                rows = command.ExecuteNonQuery();
            }
            catch (Exception)
            {
            }
            finally
            {
                connection.Close();
            }

            return rows;
        }
        #endregion

        #region Delete
        public int Delete(Website website)
        {
            int rows = 0;
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM Website WHERE WebsiteID = @WebsiteID");
            command.Parameters.Clear();
            // Only WebsiteID is read from the object; its other fields don't matter.
            command.Parameters.AddWithValue("@WebsiteID", website.WebsiteID);
            try
            {
                command.CommandText = sb.ToString();
                connection.Open();
                rows = command.ExecuteNonQuery();
            }
            catch (Exception)
            {
            }
            finally
            {
                connection.Close();
            }

            return rows;
        }
        #endregion
    }
}
