// Stand-in of the Android host: AlarmManager and PendingIntent; alarms are recorded and the device fires one (ScheduledAlarm.Fire).
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public class AlarmManager : Java.Lang.Object
    {
        /// <summary>Alarms set and not cancelled, in the order they were set.</summary>
        public static List<ScheduledAlarm> Scheduled { get; } = new List<ScheduledAlarm>();

        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Cancel(operation);
            // The alarm waits in Scheduled until Fire is called. On Android, Set is inexact, and
            // the system delivers the alarm itself at or after the trigger time.
            Scheduled.Add(new ScheduledAlarm { Type = type, TriggerAtMillis = triggerAtMillis, Operation = operation });
        }

        public void Cancel(PendingIntent operation)
        {
            Scheduled.RemoveAll(a => operation != null && a.Operation.Matches(operation));
        }
    }

    public class ScheduledAlarm
    {
        public AlarmType Type { get; set; }

        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public long TriggerAtMillis { get; set; }

        public PendingIntent Operation { get; set; }

        public System.DateTime TriggerTimeUtc => System.DateTimeOffset.FromUnixTimeMilliseconds(TriggerAtMillis).UtcDateTime;

        /// <summary>Fires the alarm: removes it and sends its intent.</summary>
        public void Fire()
        {
            AlarmManager.Scheduled.Remove(this);
            Operation.Send();
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3,
    }

    [System.Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        NoCreate = 0x20000000,
        CancelCurrent = 0x10000000,
        UpdateCurrent = 0x08000000,
        Immutable = 0x04000000,
    }

    public class PendingIntent : Java.Lang.Object
    {
        static readonly List<PendingIntent> active = new List<PendingIntent>();

        bool broadcast;
        int requestCode;
        Context context;

        public Intent Intent { get; private set; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(true, context, requestCode, intent, flags);

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(false, context, requestCode, intent, flags);

        static PendingIntent Get(bool broadcast, Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            var existing = active.Find(p => p.broadcast == broadcast && p.requestCode == requestCode && p.Intent.FilterEquals(intent));
            if (flags.HasFlag(PendingIntentFlags.NoCreate))
                return existing;

            if (existing != null && flags.HasFlag(PendingIntentFlags.CancelCurrent))
            {
                existing.Cancel();
                existing = null;
            }

            if (existing != null)
            {
                if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                    existing.Intent = intent;
                return existing;
            }

            // The flags are not kept, so a OneShot PendingIntent here can be sent again. On
            // Android it can be sent only once.
            var created = new PendingIntent { broadcast = broadcast, requestCode = requestCode, context = context, Intent = intent };
            active.Add(created);
            return created;
        }

        internal bool Matches(PendingIntent other) => other.broadcast == broadcast && other.requestCode == requestCode && other.Intent.FilterEquals(Intent);

        public void Cancel() => active.Remove(this);

        /// <summary>Sends the intent: a broadcast to its receiver, or an activity start.</summary>
        public void Send()
        {
            if (broadcast)
                context.SendBroadcast(Intent);
            else
                context.StartActivity(Intent);
        }
    }
}
