// Stand-in for Unity's AndroidJavaClass: a Java class reached through the bridge; it answers default values.
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
