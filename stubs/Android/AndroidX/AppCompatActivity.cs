// Stand-in of the Android host: AndroidX AppCompatActivity.
namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}
