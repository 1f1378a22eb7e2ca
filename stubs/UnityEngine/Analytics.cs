// Stand-in for the Unity Analytics SDK (UnityEngine.Cloud.Analytics): calls are accepted and do nothing.
namespace UnityEngine.Cloud.Analytics
{
    public enum SexEnum
    {
        M,
        F
    }

    public static class UnityAnalytics
    {
        public static void StartSDK(string appId)
        {
        }

        public static void SetUserId(string userId)
        {
        }

        public static void SetUserGender(SexEnum gender)
        {
        }
    }
}
