// Stand-in for the app's Android notification plugin (the Java class com.genius.nativehelper.NotificationsController that AndroidJavaClass reaches): keeps the local notifications scheduled and writes toasts and schedules to standard error.
using System;
using System.Collections.Generic;

namespace com.genius.nativehelper
{
    public static class NotificationsController
    {
        public class Notification
        {
            public int Id;
            public long DelayMs;
            public string Title;
            public string Message;
        }

        // What the phone holds scheduled, by id; it outlives the app's runs, as the system's alarms do.
        public static readonly Dictionary<int, Notification> Scheduled = new Dictionary<int, Notification>();

        public static void ToastNotification(string message, int milliseconds)
        {
            Console.Error.WriteLine("TOAST " + message);
        }

        public static void SetLocalNotification(int id, long delayMs, string title, string message, string color, string sound, long[] vibratePattern, int[] lightSet, string largeIconBase64, string smallIconBase64)
        {
            Scheduled[id] = new Notification { Id = id, DelayMs = delayMs, Title = title, Message = message };
            Console.Error.WriteLine("NOTIFICATION " + id + " in " + delayMs / 1000 + "s: " + title);
        }

        public static void ClearNotification(int id)
        {
            Scheduled.Remove(id);
        }
    }
}
