// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass (Unity's Java bridge): every call
// goes to the device stand-in (Stubs.Device), which records it and answers as the Java side would.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string className;

        internal AndroidJavaObject(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args) { Stubs.Device.CallStatic(className, methodName, args); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Stubs.Device.CallStatic(className, methodName, args) is ReturnType r ? r : default(ReturnType);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Stubs.Device.GetStatic(className, fieldName) is FieldType f ? f : default(FieldType);
        }

        public override string ToString() { return className; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

// src names the namespace UnityEngine.Android (a using directive) but none of its types.
namespace UnityEngine.Android
{
    internal static class NamespaceMarker { }
}
