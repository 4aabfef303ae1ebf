// Stand-ins for the Plugin.Share and Plugin.LocalNotifications device plug-ins: this machine has no share sheet and no
// notification tray, so each prints what would be shared or notified.
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }
}

namespace Plugin.Share
{
    public class ShareImplementation
    {
        public Task<bool> Share(ShareMessage message)
        {
            Console.WriteLine($"[share] {message.Title}: {message.Text}");
            return Task.FromResult(true);
        }
    }

    public static class CrossShare
    {
        public static ShareImplementation Current { get; } = new ShareImplementation();
    }
}

namespace Plugin.LocalNotifications.Abstractions
{
    public interface ILocalNotifications
    {
        void Show(string title, string body);
    }
}

namespace Plugin.LocalNotifications
{
    public class LocalNotificationsImplementation : Abstractions.ILocalNotifications
    {
        public void Show(string title, string body) => Console.WriteLine($"[notification] {title}: {body}");
    }

    public static class CrossLocalNotifications
    {
        public static Abstractions.ILocalNotifications Current { get; } = new LocalNotificationsImplementation();
    }
}
