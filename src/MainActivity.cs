/*
 * Main launcher activity, fixed to landscape, that prepares the app before any other screen is
 * used. OnCreate initializes Xamarin.Essentials, shows the principal layout and calls
 * DatabaseHelper.CriarDB. It then starts a chain of runtime permission requests that
 * OnRequestPermissionsResult continues one permission at a time. Next it reads five embedded XML
 * resources into static AppState strings. The options menu opens the aconfig or aempresa activity,
 * or finishes this activity.
 */
using System;
using System.IO;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.AppCompat.App;
using Android.OS;
using Xamarin.Essentials;

namespace MitaVio
{

    [Activity(Label = "Aplicativo MitaVio", MainLauncher = true, Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Landscape)]
    public class MainActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Init must run before the forwarding call in OnRequestPermissionsResult, so
            // Essentials can resolve any permission requests it makes itself.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.principal);
            DatabaseHelper.CriarDB();
            // Each permission is checked and requested on its own, in this order, with request
            // codes 1 to 5. Android handles one request at a time, so only the first missing one
            // is requested here; OnRequestPermissionsResult asks for the next once it is answered.
            if (!ChecarPermissoes(Android.Manifest.Permission.Bluetooth))
            {
                RequisitarBlueTooth();
            }
            else if (!ChecarPermissoes(Android.Manifest.Permission.BluetoothAdmin))
            {
                RequisitarBlueToothAdmin();
            }
            else if (!ChecarPermissoes(Android.Manifest.Permission.BluetoothPrivileged))
            {
                RequisitarBlueToothPrivileged();
            }
            else if (!ChecarPermissoes(Android.Manifest.Permission.ReadExternalStorage))
            {
                RequisitarReadExternal();
            }
            else if (!ChecarPermissoes(Android.Manifest.Permission.WriteExternalStorage))
            {
                RequisitarWriteExternal();
            }
            // RequestPermissions returns without waiting for the user's answer, so the tables are
            // loaded right away whether or not any permission is granted.
            MontarTabelasAuxiliares();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Results go to Essentials first, so its own pending permission requests are completed
            // no matter which code arrived.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Whatever the answer, the next missing permission after this request's is asked now.
            if (requestCode < 2 && !ChecarPermissoes(Android.Manifest.Permission.BluetoothAdmin))
            {
                RequisitarBlueToothAdmin();
            }
            else if (requestCode < 3 && !ChecarPermissoes(Android.Manifest.Permission.BluetoothPrivileged))
            {
                RequisitarBlueToothPrivileged();
            }
            else if (requestCode < 4 && !ChecarPermissoes(Android.Manifest.Permission.ReadExternalStorage))
            {
                RequisitarReadExternal();
            }
            else if (requestCode < 5 && !ChecarPermissoes(Android.Manifest.Permission.WriteExternalStorage))
            {
                RequisitarWriteExternal();
            }

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Items in mmenuprincipal are matched by ID in OnOptionsItemSelected.
            MenuInflater.Inflate(Resource.Menu.mmenuprincipal, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Returning true marks the item as handled, so the base class does not act on it. IDs
            // not matched here go to the base implementation.
            if (item.ItemId == Resource.Id.conf_parametros)
            {
                var intt = new Intent(this, typeof(aconfig));
                this.StartActivity(intt);
                return true;
            }
            if(item.ItemId == Resource.Id.emit_nfce)
            {
                var intt = new Intent(this, typeof(aempresa));
                this.StartActivity(intt);
                return true;
            }
            if (item.ItemId == Resource.Id.fechar_app)
            {
                // Finish closes only this activity. Activities opened from the menu are separate
                // and start from here.
                this.Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// This returns true only when the permission is currently Granted. Any other state,
        /// including one never asked for, counts as missing.
        /// </summary>
        private Boolean ChecarPermissoes(string permissao)
        {
            if (ContextCompat.CheckSelfPermission(this, permissao) != Permission.Granted)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each Requisitar method asks for a single permission with a fixed request code. The code
        /// is what OnRequestPermissionsResult uses to know where the chain stands. Both branches of
        /// the rationale check make the same request.
        /// </summary>
        private void RequisitarBlueTooth()
        {
            string[] permissoes = { Android.Manifest.Permission.Bluetooth };
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Bluetooth))
            {
                ActivityCompat.RequestPermissions(this, permissoes, 1);
            }
            else
            {
                ActivityCompat.RequestPermissions(this, permissoes, 1);
            }
        }

        private void RequisitarBlueToothAdmin()
        {
            string[] permissoes = { Android.Manifest.Permission.BluetoothAdmin };
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.BluetoothAdmin))
            {
                ActivityCompat.RequestPermissions(this, permissoes, 2);
            }
            else
            {
                ActivityCompat.RequestPermissions(this, permissoes, 2);
            }
        }

        private void RequisitarBlueToothPrivileged()
        {
            string[] permissoes = { Android.Manifest.Permission.BluetoothPrivileged };
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.BluetoothPrivileged))
            {
                ActivityCompat.RequestPermissions(this, permissoes, 3);
            }
            else
            {
                ActivityCompat.RequestPermissions(this, permissoes, 3);
            }
        }

        private void RequisitarReadExternal()
        {
            string[] permissoes = { Android.Manifest.Permission.ReadExternalStorage };
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.ReadExternalStorage))
            {
                ActivityCompat.RequestPermissions(this, permissoes, 4);
            }
            else
            {
                ActivityCompat.RequestPermissions(this, permissoes, 4);
            }
        }

        private void RequisitarWriteExternal()
        {
            string[] permissoes = { Android.Manifest.Permission.WriteExternalStorage };
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteExternalStorage))
            {
                ActivityCompat.RequestPermissions(this, permissoes, 5);
            }
            else
            {
                ActivityCompat.RequestPermissions(this, permissoes, 5);
            }
        }

        /// <summary>
        /// The tables are read in a fixed order: webs, tcfop, tipi, tpis, ticms. If a resource is
        /// not found, GetManifestResourceStream returns null and the StreamReader constructor
        /// throws. Tables already read keep their values, the remaining ones are skipped, and the
        /// message is shown through AppState.MShow.
        /// </summary>
        private void MontarTabelasAuxiliares()
        {
            try
            {
                // Embedded resources are looked up in the assembly that contains MainActivity.
                var EsteLocal = typeof(MainActivity).GetTypeInfo().Assembly;

                //Carregar AppState.webs com os webservices da Sefaz/NFC-e

                var StreamObj = EsteLocal.GetManifestResourceStream("MitaVio.webservicesnfce.xml");
                var TextReadObj = new StreamReader(StreamObj);
                // The whole resource is read into memory at once, and the reader is closed right
                // after.
                AppState.webs = TextReadObj.ReadToEnd();
                TextReadObj.Close();
                TextReadObj.Dispose();
                StreamObj.Dispose();

                //Carregar o CFOP tabela com a descrição de cada CFOP

                var StreamObj2 = EsteLocal.GetManifestResourceStream("MitaVio.tabelacfops.xml");
                var TextReadObj2 = new StreamReader(StreamObj2);
                AppState.tcfop = TextReadObj2.ReadToEnd();
                TextReadObj2.Close();
                TextReadObj2.Dispose();
                StreamObj2.Dispose();

                //Carregar o CSTIpi tabela dos códigos e a descrição

                var StreamObj3 = EsteLocal.GetManifestResourceStream("MitaVio.tabelacstipi.xml");
                var TextReadObj3 = new StreamReader(StreamObj3);
                AppState.tipi = TextReadObj3.ReadToEnd();
                TextReadObj3.Close();
                TextReadObj3.Dispose();
                StreamObj3.Dispose();

                //Tabela CST PIS/Cofins em AppState.tpis
                var StreamObj5 = EsteLocal.GetManifestResourceStream("MitaVio.tabelacstpis.xml");
                var TextReadObj5 = new StreamReader(StreamObj5);
                AppState.tpis = TextReadObj5.ReadToEnd();
                TextReadObj5.Close();
                TextReadObj5.Dispose();
                StreamObj5.Dispose();

                //Tabela de ICMS XML em AppState.ticms
                var StreamObj4 = EsteLocal.GetManifestResourceStream("MitaVio.tabelaicms.xml");
                var TextReadObj4 = new StreamReader(StreamObj4);
                AppState.ticms = TextReadObj4.ReadToEnd();
                TextReadObj4.Close();
                TextReadObj4.Dispose();
                StreamObj4.Dispose();

                // A full garbage collection is forced once all five readers and streams have been
                // disposed.
                GC.Collect();

            }
            catch (Exception x)
            {
                // Only the exception message is shown, not its type or stack trace. The activity
                // keeps running with whatever tables were loaded.
                AppState.MShow(this, x.Message);
            }
        }
    }
}
