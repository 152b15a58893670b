// Stand-in for the Facebook SDK (Facebook.Unity.FB): writes that it was asked with Debug.Log.
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void Init()
        {
            Debug.Log("Facebook Init");
        }
    }
}
