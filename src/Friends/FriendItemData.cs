/*
 * Wraps one friend's UserInfo with an app-installed flag, fixed at construction, and a selection
 * flag whose changes are announced through statusChangedEvent.
 */
using UserData;

namespace Friends
{

    public class FriendItemData
    {
        public UserInfo userInfo;
        bool _selected = false;
        bool _installed = false;
        public int sentGiftTime = 0;
        public int askTime = 0;

        public FriendItemData (bool installedInitFlag)
        {
            _installed = installedInitFlag;
        }


        public bool appInstalled
        {
            get { return _installed; }
        }

        public string DisplayName
        {
            get { return userInfo.first_name; }
        }

        public delegate void ItemStatusChangedHandler(FriendItemData item);

        public event ItemStatusChangedHandler statusChangedEvent;

        public bool Selected
        {
            get { return _selected; }
            // Raises statusChangedEvent only when the value actually changes.
            set { if (_selected != value)
                {
                    _selected = value;
                    DispatchStatus();
                }
            }
        }

        /// <summary>
        /// Clears the selection without raising statusChangedEvent, unlike setting Selected.
        /// </summary>
        public void Reset()
        {
            _selected = false;
        }

        void DispatchStatus()
        {
            if (statusChangedEvent != null)
            {
                statusChangedEvent(this);
            }
        }
    }
}
