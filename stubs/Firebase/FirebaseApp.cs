// Stand-in for Firebase.FirebaseApp (Firebase Unity SDK): the dependency check answers Available.
using System;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public class FirebaseException : Exception
    {
        public FirebaseException(string message) : base(message) { }
    }

    public sealed class FirebaseApp
    {
        public static Stubs.FirebaseTask<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return new Stubs.FirebaseTask<DependencyStatus>(DependencyStatus.Available);
        }
    }
}
