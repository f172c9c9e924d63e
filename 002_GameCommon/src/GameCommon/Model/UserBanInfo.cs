using System;

namespace GameCommon.Model
{
    // Why and how long a user is banned: the JSON a refused login (PrLogin.BanInfo) carries.
    public class UserBanInfo
    {
        public string Subject;
        public string Reason;
        public DateTime StartTime;
        public DateTime EndTime;
    }
}
