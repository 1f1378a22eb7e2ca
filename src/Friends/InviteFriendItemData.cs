/*
 * Holds one invitable friend's UserInfo and raises inviteEvent with itself when Invite is called.
 */
namespace Friends
{
    public class InviteFriendItemData
    {
        public UserData.UserInfo userInfo;

        public string DisplayName
        {
            get
            {
                // Each missing name part becomes "Unknown": a first name of Sam with a null last
                // name gives "Sam Unknown".
                string firstName = (userInfo.first_name != null) ? userInfo.first_name : "Unknown";
                string lastName = (userInfo.last_name != null) ? userInfo.last_name : "Unknown";
                return firstName + " " + lastName;
            }
        }

        public delegate void InviteHandler(InviteFriendItemData invitedItem);

        public event InviteHandler inviteEvent;

        public void Invite()
        {
            if (inviteEvent != null)
            {
                inviteEvent(this);
            }
        }
    }
}
