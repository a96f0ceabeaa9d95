// Stand-in for Android's application framework (Mono.Android: Android.App, Android.Content,
// Android.Content.PM, Android.OS, Android.Runtime, Android.Manifest), headless. It keeps a stack of
// running activities, creates the one an Intent names and calls its OnCreate, answers permission
// requests one at a time as a user tapping Allow (as on Android, a request made while another waits
// for its answer is dropped), and hands a finished activity's result back to its caller.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public enum Result
    {
        Canceled = 0
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        static readonly List<Activity> pilha = new List<Activity>();
        (int codigo, string[] permissoes)? pedido;
        Activity chamador;
        int codigoPedido = -1;

        /// <summary>Stand-in's own: the permissions the user has allowed so far.</summary>
        public static readonly HashSet<string> GrantedPermissions = new HashSet<string>();

        /// <summary>Stand-in's own: the activity on top of the stack, null once all have finished.</summary>
        public static Activity Current => pilha.LastOrDefault();

        /// <summary>Stand-in's own: the screen SetContentView inflated and the options menu.</summary>
        public View ContentView { get; private set; }
        public IMenu OptionsMenu { get; private set; }

        public MenuInflater MenuInflater => new MenuInflater(this);
        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnBackPressed() => Finish();

        public void SetContentView(int layoutResID)
        {
            ContentView = LayoutInflater.Inflate(layoutResID, null);
        }

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById(id) as T;

        public void StartActivityForResult(Intent intent, int requestCode) => Iniciar(intent, this, requestCode);

        public virtual void Finish()
        {
            if (pilha.Remove(this) && codigoPedido >= 0)
            {
                chamador.OnActivityResult(codigoPedido, Result.Canceled, null);
            }
        }

        internal void PedirPermissoes(string[] permissoes, int codigo)
        {
            if (pedido != null)
            {
                Console.WriteLine("permission " + string.Join(", ", permissoes) + " dropped (request " + codigo + "): only one request at a time");
                return;
            }
            pedido = (codigo, permissoes);
        }

        internal static void Iniciar(Intent intent, Activity chamador, int codigo)
        {
            var nova = (Activity)Activator.CreateInstance(intent.Component);
            nova.chamador = chamador;
            nova.codigoPedido = codigo;
            pilha.Add(nova);
            nova.OnCreate(null);
            // Android asks the user once OnCreate has returned; the stand-in's user taps Allow, and
            // the answer may lead the activity to its next request.
            while (nova.pedido is var (codigoPermissao, permissoes))
            {
                nova.pedido = null;
                GrantedPermissions.UnionWith(permissoes);
                Console.WriteLine("permission " + string.Join(", ", permissoes) + " granted (request " + codigoPermissao + ")");
                nova.OnRequestPermissionsResult(codigoPermissao, permissoes, permissoes.Select(p => Permission.Granted).ToArray());
            }
            nova.OptionsMenu = new Menu();
            nova.OnCreateOptionsMenu(nova.OptionsMenu);
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public void StartActivity(Intent intent) => Android.App.Activity.Iniciar(intent, this as Android.App.Activity, -1);
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        internal Type Component { get; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Landscape = 0
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>Names the app's Resource class, as Resource.designer.cs declares it.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string BluetoothPrivileged = "android.permission.BLUETOOTH_PRIVILEGED";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
