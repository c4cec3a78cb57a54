// Stand-in for Unity's Social: no game network is signed in, so its screens show nothing.
namespace UnityEngine
{
    public static class Social
    {
        public static void ShowAchievementsUI()
        {
        }
    }
}
