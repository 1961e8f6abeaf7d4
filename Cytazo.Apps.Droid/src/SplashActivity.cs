/*
 * Launcher activity that shows the splash theme, starts MainActivity and finishes itself.
 * NoHistory keeps it off the back stack.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;

namespace Cytazo.Apps.Droid
{
    [Activity(Theme = "@style/SplashTheme", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(new Intent(this, typeof(MainActivity)));
            Finish();
        }
    }
}
