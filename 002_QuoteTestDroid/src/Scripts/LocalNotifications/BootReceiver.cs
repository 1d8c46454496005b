namespace QuoteTest.Droid.Scripts.LocalNotifications
{
    #region Usings

    using Android.App;
    using Android.Content;

    #endregion

    /// <summary>
    /// Class used to receive boot up signals and set the local notifications
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = true)]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" }, Categories = new[] { "android.intent.category.HOME" })]
    class BootReceiver : BroadcastReceiver
    {
        // Exported with a BOOT_COMPLETED filter so the system can deliver the boot broadcast; the
        // action is checked here because any app may send to an exported receiver.
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == "android.intent.action.BOOT_COMPLETED")
            {
            }
        }
    }
}
