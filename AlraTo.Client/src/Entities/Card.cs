/*
 * Property bag that links a card serial number and remark to a user.
 */
namespace AlraTo.Client.Entities
{
    public class Card
    {
          public string UserUID { get; set; }
          public int SubID { get; set; }
          public string SerialNo { get; set; }
          public string Remark { get; set; }
    }
}
