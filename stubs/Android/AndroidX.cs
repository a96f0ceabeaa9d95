// Stand-in for the AndroidX packages (AppCompat, Core) and Xamarin.Essentials' Platform and
// Preferences, whose NuGet build holds reference assemblies only. Permission requests go to the
// Android stand-in, which answers them as a user tapping Allow; preferences live for the app's run.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;

        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            activity.PedirPermissoes(permissions, requestCode);
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            Activity.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }

    public static class Preferences
    {
        static readonly Dictionary<string, object> valores = new Dictionary<string, object>();

        public static string Get(string key, string defaultValue) => Ler(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Ler(key, defaultValue);
        public static void Set(string key, string value) => valores[key] = value;
        public static void Set(string key, bool value) => valores[key] = value;

        static T Ler<T>(string chave, T padrao) => valores.TryGetValue(chave, out var valor) ? (T)valor : padrao;
    }
}
