/*
 * One user's UID, Subject, left and right image paths, face and card lists, UserInfo and auth
 * period; both lists start out null.
 */
using System.Collections.Generic;

namespace AlraTo.Client.Entities
{
    public class User
    {
        public string UserUID { get; set; }
        public Subject Subject { get; set; }
        public string LeftImagePath { get; set; }
        public string RightImagePath { get; set; }

        public List<Face> Faces { get; set; }
        public UserInfo UserInfo { get; set; }
        public List<Card> Cards { get; set; }

        public UserAuthPeriod AuthPeriod { get; set; }
    }
}
