/*
 * One match outcome: sequence number, eye indicator, matched UUID, float score and echo text.
 */
namespace AlraTo.Client.Entities
{
    public class MatchResult
    {
        public long SeqNo { set; get; } 
        public int WhichEye { set; get; } 
        public string UUID { set; get; } 
        public float Score { set; get; }
        public string Echo { set; get; } 
    }
}
