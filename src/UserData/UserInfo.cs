/*
 * Holds one user's names, picture URL and gender, plus load bookkeeping: attempts, a bad-user flag
 * and an avatar-cache flag. ItemReady marks the user ready and raises ItemUpdatedEvent unless told
 * not to. DestroyInstance unsubscribes every handler, clears the ready flag and nulls the profile
 * fields.
 */
using System;
using UnityEngine;

namespace UserData
{
    public class UserInfo
    {
        public string first_name, last_name;

        /// <summary>
        /// Only pic_url has an initializer. userId is set by the constructor.
        /// </summary>
        public string userId, pic_url = String.Empty;

        public bool maleGender;

        public bool avatarInCache;

        public event ItemUpdatedEventHandler ItemUpdatedEvent;

        private bool _ready;

        public int loadAttempts;

        public bool badUser;

        public bool Ready
        {
            get { return _ready; }
        }


        public UserInfo(string userId)
        {
            _ready = false;
            badUser = false;
            avatarInCache = false;
            loadAttempts = 0;
            this.userId = userId;
        }


        /// <summary>
        /// Copies the names and picture URL only. Gender, id and flags are left unchanged.
        /// </summary>
        public void UpdateData(UserInfo sourceInfo)
        {
            first_name = sourceInfo.first_name;
            last_name = sourceInfo.last_name;
            pic_url = sourceInfo.pic_url;
        }

        public void DispatchUpdate()
        {
            if (ItemUpdatedEvent != null)
            {
                ItemUpdatedEvent(this);
            }
        }

        public void ItemReady(bool ignoreDispatchEvent = false)
        {
            _ready = true;

            if (!ignoreDispatchEvent)
            {
                DispatchUpdate();
            }
        }

        public void DestroyInstance()
        {
            if (ItemUpdatedEvent != null)
            {
                // GetInvocationList returns an array taken before the loop, so removing handlers
                // inside the loop does not disturb it.
                foreach (Delegate itemUpdatedEventHandler in ItemUpdatedEvent.GetInvocationList())
                {
                    ItemUpdatedEvent -= (ItemUpdatedEventHandler)itemUpdatedEventHandler;
                }
            }

            _ready = false;
            first_name = null;
            last_name = null;
            pic_url = null;
        }
    }
}
