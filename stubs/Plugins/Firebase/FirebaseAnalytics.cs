// Stand-in for Firebase Analytics (Firebase.Analytics.FirebaseAnalytics): events and user properties are logged to standard error.
using System;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name)
        {
            Console.Error.WriteLine("FirebaseAnalytics.LogEvent " + name);
        }

        public static void SetUserProperty(string name, string property)
        {
            Console.Error.WriteLine("FirebaseAnalytics.SetUserProperty " + name + "=" + property);
        }
    }
}
