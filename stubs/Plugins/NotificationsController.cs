// Stand-in for the app's Android notification plugin (the Java class com.genius.nativehelper.NotificationsController that AndroidJavaClass reaches): writes toasts and scheduled local notifications to standard error; the schedule itself is the phone's, not kept here.
using System;

namespace com.genius.nativehelper
{
    public static class NotificationsController
    {
        public static void ToastNotification(string message, int milliseconds)
        {
            Console.Error.WriteLine("TOAST " + message);
        }

        public static void SetLocalNotification(int id, long delayMs, string title, string message, string color, string sound, long[] vibratePattern, int[] lightSet, string largeIconBase64, string smallIconBase64)
        {
            Console.Error.WriteLine("NOTIFICATION " + id + " in " + delayMs / 1000 + "s: " + title);
        }

        // Nothing is kept scheduled here, so there is nothing to clear.
        public static void ClearNotification(int id)
        {
        }
    }
}
