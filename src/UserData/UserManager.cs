/*
 * Caches social-network user profiles in memory and on disk, and batches requests for unknown
 * users. SetSNGate must run first: it creates per-network data and avatar folders, resets the
 * three dictionaries and starts a polling coroutine. GetOrCreateUser returns a cached, queued or
 * in-flight instance, or makes one that is filled from its disk file or queued.
 * SendPendingSNRequest moves up to 20 queued users into the in-progress set and asks the gate.
 * ProcessSNUsersReply saves the answered users and requeues or gives up on the rest. Avatars are
 * downloaded to a jpg cache and loaded into textures on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SocialNetwork;
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using Object = UnityEngine.Object;

namespace UserData
{
    public class UserManager : MonoBehaviour
    {
        /// <summary>
        /// Null until SetSNGate is given a gate. SendPendingSNRequest only logs a warning while it
        /// is null.
        /// </summary>
        public SNGateBase _activeSNGate;

        /// <summary>
        /// A queue larger than this is sent at once, so the 11th pending user triggers a request.
        /// </summary>
        private const int SN_REQUEST_TRIGGER_AMOUNT = 10;

        /// <summary>
        /// The poller sends the queue once more than this many seconds have passed since a user was
        /// last queued.
        /// </summary>
        private const int SN_REQUEST_SECONDS_AMOUNT = 5;
        private const int MAX_USERS_IN_REQUEST = 20;

        /// <summary>
        /// Set to the current seconds each time a user is queued, and read by
        /// PeriodicalSNRequestCheck.
        /// </summary>
        int _lastPendindModifyTime;

        string USER_DATA_FOLDER;
        string USER_AVATARS_FOLDER;

        /// <summary>
        /// Ready users by id, then users queued for the next request, then users in the request
        /// awaiting a reply. An id is moved between these, not copied.
        /// </summary>
        private Dictionary<string, UserInfo> _usersCache;
        private Dictionary<string, UserInfo> _pendingUsers;
        private Dictionary<string, UserInfo> _usersInProgress;

        /// <summary>
        /// Makes sure analytics receive the player's id and gender only once.
        /// </summary>
        private bool _playerUserTracked;

        public event ItemUpdatedEventHandler ItemUpdatedEvent;

        /// <summary>
        /// Recursively deletes the whole cache root, every network's folders included. The folders
        /// come back only when SetSNGate runs again.
        /// </summary>
        public void DeleteCache()
        {
            Directory.Delete(AppInitializer.USER_CACHE_PATH, true);
        }

        public void SetSNGate(SNGateBase newSNGate)
        {
            _activeSNGate = newSNGate;

            if (_activeSNGate != null)
            {
                USER_DATA_FOLDER = AppInitializer.USER_CACHE_PATH + "/" + _activeSNGate.SNCode + "/data";
                if (!Directory.Exists(USER_DATA_FOLDER))
                {
                    Directory.CreateDirectory(USER_DATA_FOLDER);
                }

                USER_AVATARS_FOLDER = AppInitializer.USER_CACHE_PATH + "/" + _activeSNGate.SNCode + "/avatars";
                if (!Directory.Exists(USER_AVATARS_FOLDER))
                {
                    Directory.CreateDirectory(USER_AVATARS_FOLDER);
                }

                // New dictionaries drop every in-memory user of the previous gate. Users saved on
                // disk are reread on demand.
                _usersCache = new Dictionary<string, UserInfo>();
                _pendingUsers = new Dictionary<string, UserInfo>();
                _usersInProgress = new Dictionary<string, UserInfo>();

                // Polls every 2 seconds. It is started by name so the null-gate branch can stop it
                // by the same name.
                StartCoroutine("PeriodicalSNRequestCheck", 2f);

                // Requests the player's own user immediately instead of waiting for the queue to
                // fill.
                GetOrCreateUser(_activeSNGate.GetUserId(), true);
            }
            else
            {
                StopCoroutine("PeriodicalSNRequestCheck");
            }
        }


        /// <summary>
        /// Takes user data delivered outside the request cycle. It removes the id from the queue
        /// and the in-progress set, reuses an instance only from the ready cache, then saves the
        /// data to disk and marks it ready.
        /// </summary>
        public UserInfo AddExternalUser(SimpleUserData userData)
        {
            string userId = userData.uid;

            if (_pendingUsers.ContainsKey(userId))
            {
                _pendingUsers.Remove(userId);
            }

            if (_usersInProgress.ContainsKey(userId))
            {
                _usersInProgress.Remove(userId);
            }

            UserInfo newInfo;
            if (_usersCache.ContainsKey(userId))
            {
                newInfo = _usersCache[userId];
            }
            else
            {
                newInfo = new UserInfo(userId);
            }

            AddNewItemFromUserData(userData, newInfo);

            return newInfo;
        }


        /// <summary>
        /// Looks up the ready cache, then the queue, then the in-progress set. Otherwise it builds
        /// a new instance from disk or queues it. requestImmediatly sends the queue right after
        /// queueing.
        /// </summary>
        public UserInfo GetOrCreateUser(string userId, bool requestImmediatly = false)
        {
            if (_usersCache.ContainsKey(userId))
            {
                return _usersCache[userId];
            }
            // A queued or requested id keeps its instance, which the reply makes ready.
            if (_pendingUsers.ContainsKey(userId))
            {
                return _pendingUsers[userId];
            }
            if (_usersInProgress.ContainsKey(userId))
            {
                return _usersInProgress[userId];
            }

            UserInfo newUser = new UserInfo(userId);

            // The record layout written by SaveUserInfoToFile is id, first name, last name,
            // picture URL, then gender. The stored id is read and discarded.
            if (File.Exists(USER_DATA_FOLDER + "/" + userId))
            {
                FileStream loadingData = File.OpenRead(USER_DATA_FOLDER + "/" + userId);
                BinaryReader br = new BinaryReader(loadingData);
                br.ReadString();
                newUser.first_name = br.ReadString();
                newUser.last_name = br.ReadString();
                newUser.pic_url = br.ReadString();
                newUser.maleGender = br.ReadBoolean();

                br.Close();

                AddReadyUser(newUser);
            }
            else if (!_pendingUsers.ContainsKey(userId) && !_usersInProgress.ContainsKey(userId))
            {
                _pendingUsers.Add(userId, newUser);

                // Each newly queued user restarts the poller's quiet period.
                _lastPendindModifyTime = MainScript.GetCurrentSeconds();

                // For example, with ten already queued, the next new id makes Count 11 and sends
                // at once.
                if (_pendingUsers.Count > SN_REQUEST_TRIGGER_AMOUNT || requestImmediatly)
                {
                    SendPendingSNRequest();
                }
            }

            return newUser;
        }


        //Will request avatar load, returns true if load image if already in cache
        public bool LoadAvatarToTexture(Texture2D targetTexture, string userId)
        {
            // Only ready users are served. An id not in the cache returns false and starts no
            // download.
            if (_usersCache.ContainsKey(userId))
            {
                if (_usersCache[userId].avatarInCache)
                {
                    //faster load if avatar in cache

                    FileStream avatarLoadStream =
                        File.OpenRead(USER_AVATARS_FOLDER + "/" + userId + ".jpg");

                    FileInfo avatarFileInfo = new FileInfo(USER_AVATARS_FOLDER + "/" + userId + ".jpg");

                    // The whole file is read into one buffer sized from its length, then decoded
                    // into the texture, which is then compressed.
                    byte[] rawImageData = new byte[avatarFileInfo.Length];

                    avatarLoadStream.Read(rawImageData, 0, Convert.ToInt32(avatarFileInfo.Length));

                    avatarLoadStream.Close();

                    targetTexture.LoadImage(rawImageData);
                    targetTexture.Compress(true);

                    return true;
                }

                //slow load, from web

                LoadAvatarImageToCache(userId);
            }

            // False means the texture was not filled now. When a download finishes, the user's
            // event and ItemUpdatedEvent fire, and a repeat call loads from the cache.
            return false;
        }
        //‘\/ PRIVATE ‘\/ PRIVATE ‘\/ PRIVATE ‘\/ PRIVATE ‘\/ PRIVATE ‘\/ PRIVATE ‘\/ PRIVATE ‘\/ PRIVATE ‘\/ PRIVATE ‘\/ PRIVATE ‘\/


        private void AddNewItemFromUserData(SimpleUserData userData, UserInfo targetUserInfo)
        {
            // Overwrites the instance's fields and file even if the user is already cached.
            targetUserInfo.first_name = userData.first_name;
            targetUserInfo.last_name = userData.last_name;
            targetUserInfo.pic_url = userData.pic_url;
            targetUserInfo.maleGender = userData.maleGender;

            SaveUserInfoToFile(targetUserInfo);

            // An already-cached user keeps its entry, and no ready event is raised again.
            if (_usersCache.ContainsKey(targetUserInfo.userId))
            {
                Debug.Log("Existing key [" + targetUserInfo.userId + "]");
            }
            else
            {
                AddReadyUser(targetUserInfo);
            }
        }

        /// <summary>
        /// Caches the user and records whether an avatar jpg already exists. It then marks the user
        /// ready, which raises the user's own event, and raises the manager's event. Dictionary.Add
        /// throws if the id is already cached.
        /// </summary>
        private void AddReadyUser(UserInfo infoItem)
        {
            // The player's profile goes to analytics the first time it becomes ready, whichever
            // path made it ready.
            if (_activeSNGate != null && infoItem.userId == _activeSNGate.GetUserId() && !_playerUserTracked)
            {
                Debug.Log("TRACKING USER DATA IN UNITY_ANALYTICS: " + infoItem.userId + ", male: " + infoItem.maleGender);

                UnityAnalytics.SetUserId(infoItem.userId);
                UnityAnalytics.SetUserGender(infoItem.maleGender ? SexEnum.M : SexEnum.F);

                _playerUserTracked = true;
            }

            _usersCache.Add(infoItem.userId, infoItem);

            infoItem.avatarInCache = File.Exists(USER_AVATARS_FOLDER + "/" + infoItem.userId + ".jpg");

            infoItem.ItemReady();

            if (ItemUpdatedEvent != null)
            {
                ItemUpdatedEvent(infoItem);
            }
        }

        void SaveUserInfoToFile(UserInfo infoItem)
        {
            // Field order must match the reader in GetOrCreateUser.
            FileStream saveData = File.OpenWrite(USER_DATA_FOLDER + "/" + infoItem.userId);
            BinaryWriter bw = new BinaryWriter(saveData);

            bw.Write(infoItem.userId);
            bw.Write(infoItem.first_name);
            bw.Write(infoItem.last_name);
            bw.Write(infoItem.pic_url);
            bw.Write(infoItem.maleGender);

            bw.Close();
        }

        void SendPendingSNRequest()
        {
            if (_activeSNGate != null)
            {
                // Only one batch is in flight: nothing is sent while the previous batch awaits its
                // reply or while the queue is empty.
                if (_usersInProgress.Count == 0 && _pendingUsers.Count > 0)
                {
                    // For example, 25 queued users make a batch of 20, and 5 stay queued.
                    string[] loadIds = new string[Math.Min(_pendingUsers.Count, MAX_USERS_IN_REQUEST)];

                    int idIndex = 0;
                    foreach (UserInfo loadInfo in _pendingUsers.Values)
                    {
                        _usersInProgress.Add(loadInfo.userId, loadInfo);

                        // Counted per send. ProcessProblemUser gives up after the third.
                        loadInfo.loadAttempts++;

                        loadIds[idIndex++] = loadInfo.userId;

                        if (idIndex == loadIds.Length)
                        {
                            break;
                        }
                    }

                    // The queue is emptied in a second pass because removing entries during the
                    // first foreach would invalidate its enumerator.
                    foreach (UserInfo loadInfo in _usersInProgress.Values)
                    {
                        _pendingUsers.Remove(loadInfo.userId);
                    }

                    Debug.Log("Will request info for " + _usersInProgress.Count);
                    Debug.Log("Remain in queue: " + _pendingUsers.Count);

                    // The reply may arrive later. Until then, _usersInProgress stays non-empty and
                    // blocks further sends.
                    _activeSNGate.RequestUserInfo(loadIds, ProcessSNUsersReply);
                }
            }
            else
            {
                Debug.LogWarning("UserManager -> activeSNGate is NULL!!! WARNIIIIIIINNNNNNGGGGG!!!!");
            }
        }

        /// <summary>
        /// Answered users leave the in-progress set and are saved and made ready. Ids not in the
        /// set are ignored. Every user left unanswered, or all of them when the list is null, goes
        /// through ProcessProblemUser, and then the set is cleared.
        /// </summary>
        private void ProcessSNUsersReply(List<SimpleUserData> infoList)
        {
            if (infoList != null)
            {
                foreach (SimpleUserData userData in infoList)
                {
                    if (_usersInProgress.ContainsKey(userData.uid))
                    {
                        UserInfo usr = _usersInProgress[userData.uid];

                        _usersInProgress.Remove(userData.uid);

                        AddNewItemFromUserData(userData, usr);
                    }
                }

                Debug.Log("No info for users: " + _usersInProgress.Count + " -> return to pending");

                foreach (UserInfo usr in _usersInProgress.Values)
                {
                    ProcessProblemUser(usr);
                }

                _usersInProgress.Clear();
            }
            else
            {
                Debug.Log("problem with users: " + _usersInProgress.Count);

                foreach (UserInfo usr in _usersInProgress.Values)
                {
                    ProcessProblemUser(usr);
                }

                _usersInProgress.Clear();
            }

            Debug.Log("Reply finish. Pending: " + _pendingUsers.Count);
        }

        private void ProcessProblemUser(UserInfo infoItem)
        {
            // loadAttempts rises on each send, so a user is requeued after its first and second
            // unanswered request and marked bad after the third.
            if (infoItem.loadAttempts < 3)
            {
                _pendingUsers.Add(infoItem.userId, infoItem);
            }
            else
            {
                Debug.Log("Setting problem user: " + infoItem.userId);

                infoItem.badUser = true;
                // A bad user is cached as ready with placeholder names, so later lookups return it
                // without a request.
                infoItem.first_name = infoItem.last_name = "N/A";
                AddReadyUser(infoItem);
            }
        }

        private IEnumerator PeriodicalSNRequestCheck(float intervalSeconds)
        {
            while (true)
            {
                yield return new WaitForSeconds(intervalSeconds);

                // Sends only after the queue has had no new user for more than 5 seconds. The
                // check runs once per interval, so a batch can leave up to one interval after that
                // quiet period.
                if (MainScript.GetCurrentSeconds() > _lastPendindModifyTime + SN_REQUEST_SECONDS_AMOUNT)
                {
                    SendPendingSNRequest();
                }
            }
        }

        private void LoadAvatarImageToCache(string userId)
        {
            // A download starts only when no jpg exists for the id. The user must already be in
            // the ready cache, which LoadAvatarToTexture checks.
            if (!File.Exists(USER_AVATARS_FOLDER + "/" + userId + ".jpg"))
            {
                UserInfo usr = _usersCache[userId];
                StartCoroutine(ParallelLoadAvatarImage(_activeSNGate.ExtractAvatarUrl(usr), userId, true));
            }
        }

        private IEnumerator ParallelLoadAvatarImage(string avatarUrl, string userId, bool loadFromWeb)
        {
            WWW request = new WWW(avatarUrl);
            yield return request;

            // A failure only writes a log line. Because no file was saved, the next
            // LoadAvatarToTexture call starts a new download.
            if (request.error == null)
            {
                if (loadFromWeb)
                {
                    FileStream cacheFile = File.OpenWrite(USER_AVATARS_FOLDER + "/" + userId + ".jpg");
                    cacheFile.Write(request.bytes, 0, request.bytes.Length);
                    cacheFile.Close();

                    // After the file is saved, both the user's and the manager's update events
                    // fire, so listeners can call LoadAvatarToTexture again and load from the
                    // cache.
                    _usersCache[userId].avatarInCache = true;

                    _usersCache[userId].DispatchUpdate();

                    if (ItemUpdatedEvent != null)
                    {
                        ItemUpdatedEvent(_usersCache[userId]);
                    }
                }
            }
            else
            {
                Debug.Log("request error : " + request.error);
            }
        }
    }
}
