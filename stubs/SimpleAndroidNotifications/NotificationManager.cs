// Device stand-in for the Android notification plug-in: no device; a notification is shown as one line of text.
using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        static int lastId;

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
        {
            NotificationParams notification = new NotificationParams { Id = ++lastId, Delay = delay, Title = title, Message = message, SmallIcon = smallIcon, SmallIconColor = smallIconColor };
            Console.WriteLine("notification in " + notification.Delay + ": " + notification.Title + " - " + notification.Message);
            return notification.Id;
        }
    }
}
