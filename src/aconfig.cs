/*
 * Configuration screen that loads the Bluetooth printer name and the 80 mm flag from Preferences
 * and writes both back only when the save button is pressed. Picking a paired printer goes through
 * AppState: the click handler fills lconsulta and constt, starts aconsulta with request code 1,
 * and OnActivityResult copies the chosen consid into the text field.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Runtime;
using Android.Widget;
using Xamarin.Essentials;
using Android.Bluetooth;
using Android.Content;

namespace MitaVio
{
    [Activity(Label = "Configurações", ScreenOrientation = ScreenOrientation.Landscape)]
    public class aconfig : Activity
    {
        Button bbtooth;
        Button bbackup;
        Button bgravar;
        EditText ebtooth;
        CheckBox c80mm;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.configL);

            bbtooth = FindViewById<Button>(Resource.Id.button1);
            bbackup = FindViewById<Button>(Resource.Id.button2);
            bgravar = FindViewById<Button>(Resource.Id.button3);

            ebtooth = FindViewById<EditText>(Resource.Id.editText1);
            c80mm = FindViewById<CheckBox>(Resource.Id.checkBox1);



            // On first run the printer name starts empty and the flag starts unchecked.
            ebtooth.Text = Preferences.Get("bluetooth", "");
            c80mm.Checked = Preferences.Get("i80mm", false);


            bbtooth.Click += (s, e) =>
            {
                try
                {
                    consulta c;

                    // DefaultAdapter is null on a device without Bluetooth, so both checks must
                    // stay ahead of the BondedDevices read.
                    BluetoothAdapter mBluetoothAdapter = BluetoothAdapter.DefaultAdapter;
                    if (mBluetoothAdapter == null)
                    {
                        AppState.MShow(this, "Não achou adaptador BlueTooth...");
                        return;
                    }
                    if (!mBluetoothAdapter.IsEnabled)
                    {
                        AppState.MShow(this, "Adaptador BlueTooth desligado...");
                        return;
                    }


                    // A fresh list replaces any earlier one, so the picker shows only paired
                    // devices. id carries the device name and descricao its address, so the name
                    // is what ends up in the field.
                    AppState.lconsulta = new System.Collections.Generic.List<consulta>();
                    foreach (var bd in mBluetoothAdapter.BondedDevices)
                    {
                        c = new consulta();
                        c.id = bd.Name;
                        c.descricao = bd.Address;
                        AppState.lconsulta.Add(c);
                    }
                    AppState.constt = "SELECIONAR IMPRESSORA BT";
                    var intt = new Intent(this, typeof(aconsulta));
                    StartActivityForResult(intt, 1);
                }
                catch (Exception ex)
                {
                    AppState.MShow(this, ex.Message);
                }
            };


            bbackup.Click += (s, e) =>
            {
                // Shows the text returned by LocalArquivo as a message and stays on this screen.
                AppState.MShow(this, DatabaseHelper.LocalArquivo());

                return;
            };


            bgravar.Click += (s, e) =>
            {
                // Edits are stored only on this path; leaving by Back stores nothing.
                Preferences.Set("bluetooth", ebtooth.Text.Trim());
                Preferences.Set("i80mm", c80mm.Checked);
                Finish();
                return;
            };
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                // resultCode is not checked. When the user backs out of the picker, consid is
                // still the empty string that aconsulta set on start, so the field keeps its text.
                if (requestCode == 1 && AppState.consid.Trim() != "")
                {
                    ebtooth.Text = AppState.consid.Trim();
                }
            }
            catch (Exception ex)
            {
                AppState.MShow(this, ex.Message);
            }
        }

    }
}
