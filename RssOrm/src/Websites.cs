/*
 * List of Website objects with helpers that return new sorted or filtered lists, or null when
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RssOrm
{
    public class Websites : List<Website>
    {
        public List<Website> OrderByName()
        {
            if (this.Count > 0)
                return this.OrderBy(item => item.Name).ToList();

            return null;
        }

        public List<Website> SelectByName(string name)
        {
            if (this.Count > 0)
                return this.Where(item=>item.Name.StartsWith(name)).ToList();

            return null;
        }
    }
}
