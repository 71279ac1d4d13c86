/*
 * UserSimple pairs a UUID with a name. In UserInfo, ThreeOutStatus, ThreeOutAccessAllowed, JobCode
 * and TimeScheduleCode start at -1, while the other ints start at 0.
 */
namespace AlraTo.Client.Entities
{
    public class UserSimple
    {
        public string UserUUID { get; set; }
        public string UserName { get; set; }
    }

    public class UserInfo
    {
        public string UUID { get; set; }
        public string Card { get; set; }
        public string Pin { get; set; }
        public int Admin { get; set; }
        public int GroupIndex { get; set; }
        public int ByPassCard { get; set; }
        public int Indivisual { get; set; }
        public int ThreeOutStatus { get; set; } = -1;
        public int ThreeOutAccessAllowed { get; set; } = -1;
        public int JobCode { get; set; } = -1;
        public int TimeScheduleCode { get; set; } = -1;
        public int APBStatus { get; set; }
        public string Message { get; set; }
    }
}
