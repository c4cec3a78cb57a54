// Stand-in for Unity's AndroidJavaObject: there is no Java side; each call is logged, an object asked for is a new
// empty one, and every other result or field answers its type's default value.
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args) => Log(methodName, args);

        public T Call<T>(string methodName, params object[] args) => Answer<T>(methodName, args);

        public void CallStatic(string methodName, params object[] args) => Log(methodName, args);

        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(methodName, args);
        public T Get<T>(string fieldName) => Answer<T>(fieldName, null);
        public T GetStatic<T>(string fieldName) => Answer<T>(fieldName, null);

        void Log(string member, object[] args)
        {
            string call = args == null ? "" : "(" + string.Join(", ", args.Select(a => a is object[] list ? "[" + string.Join(", ", list) + "]" : a)) + ")";
            Debug.Log("AndroidJava " + className + "." + member + call);
        }

        T Answer<T>(string member, object[] args)
        {
            Log(member, args);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + member) : default;
        }
    }
}
