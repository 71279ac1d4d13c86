/*
 * Groups a list of UserCard entries under one user ID; the list starts out null.
 */
using System.Collections.Generic;

namespace AlraTo.Client.Entities
{
    public class UserCards
    {
        public string UserID { get; set; }
        public List<UserCard> Cards { get; set; }
    }

}
