// Stand-in of the Android host: Firebase (instance id, messaging service, analytics) and the Play services task bridge.
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        public Task(Java.Lang.Object result)
        {
            Result = result;
        }

        public Java.Lang.Object Result { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        /// <summary>
        /// Returns a task that has already completed, so an await of it continues at once. The
        /// Xamarin binding's AsAsync completes its task only when the Play services task finishes,
        /// through listeners.
        /// </summary>
        public static System.Threading.Tasks.Task<TResult> AsAsync<TResult>(this Android.Gms.Tasks.Task task) where TResult : class
            => System.Threading.Tasks.Task.FromResult(task.Result as TResult);
    }
}

namespace Android.App
{
    public class Service : Content.ContextWrapper
    {
    }
}

namespace Firebase.Iid
{
    public interface IInstanceIdResult
    {
        string Token { get; }
    }

    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>This install's push token.</summary>
        public string Token { get; } = "stand-in-token-" + System.Guid.NewGuid().ToString("N");

        public Android.Gms.Tasks.Task GetInstanceId() => new Android.Gms.Tasks.Task(new InstanceIdResult(Token));

        class InstanceIdResult : Java.Lang.Object, IInstanceIdResult
        {
            public InstanceIdResult(string token)
            {
                Token = token;
            }

            public string Token { get; }
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;

        public RemoteMessage(Notification notification)
        {
            this.notification = notification;
        }

        public Notification GetNotification() => notification;

        public class Notification : Java.Lang.Object
        {
            public string ChannelId { get; set; }
            public string Title { get; set; }
            public string Body { get; set; }
        }
    }
}

namespace Firebase.Analytics
{
    public class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();

        /// <summary>Events logged, with their parameters (null when none).</summary>
        public static List<KeyValuePair<string, Bundle>> Logged { get; } = new List<KeyValuePair<string, Bundle>>();

        public static FirebaseAnalytics GetInstance(Context context) => instance;

        /// <summary>
        /// Only appends to Logged. The real FirebaseAnalytics queues the event and uploads it.
        /// </summary>
        public void LogEvent(string name, Bundle parameters) => Logged.Add(new KeyValuePair<string, Bundle>(name, parameters));
    }
}
