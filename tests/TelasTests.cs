/*
 * Runs the app's activities under xUnit as a user would. Each test starts from a fresh
 * MainActivity, opens screens through the options menu, sets field text and clicks buttons or list
 * rows. It then checks the current activity, the field contents, the AppState values and the
 * messages recorded in Toast.Shown. Activity.Current, Toast.Shown, AppState and the environment
 * variables are shared static state, so parallel test runs are turned off for the whole assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using MitaVio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MitaVio.Tests
{
    /// <summary>
    /// The app's screens as the Android stand-in runs them: launched, tapped and typed into as a user does.
    /// </summary>
    public class TelasTests
    {
        static TelasTests()
        {
            // This runs once, before the first instance is built, so every CNPJ and CEP lookup in
            // these tests sees the same RECEITAWS_URL value.
            Environment.SetEnvironmentVariable("RECEITAWS_URL", ReceitaWS.Start());
        }

        public TelasTests()
        {
            // Finishing the current activity until none remains closes whatever a previous test
            // left open. The loop only ends because each Finish call moves Activity.Current down
            // the stack or to null.
            while (Activity.Current != null)
            {
                Activity.Current.Finish();
            }
            // Clearing the record makes Assert.Empty(Toast.Shown) and Toast.Shown.Last() refer
            // only to messages from this test.
            Toast.Shown.Clear();
            Application.Context.StartActivity(new Intent(Application.Context, typeof(MainActivity)));
        }

        /// <summary>
        /// The view is looked up in whatever activity is current at call time, so the same id can
        /// resolve to views on different screens.
        /// </summary>
        static T Campo<T>(int id) where T : View => Activity.Current.FindViewById<T>(id);

        static void Menu(int id)
        {
            var menu = Activity.Current.OptionsMenu;
            // Menu positions 0 to Size()-1 are searched for the item with the given id, which is
            // then delivered as if the user had selected it. First throws when no item has that
            // id, which fails the test.
            Activity.Current.OnOptionsItemSelected(Enumerable.Range(0, menu.Size()).Select(menu.GetItem).First(i => i.ItemId == id));
        }

        /// <summary>
        /// The row number is one-based: Pick(2) clicks position 1, passes the same value as the id
        /// and passes no view.
        /// </summary>
        static void Pick(int linha) => Campo<ListView>(Resource.Id.listView1).PerformItemClick(null, linha - 1, linha - 1);

        [Fact]
        public void StartCreatesTheDatabaseRequestsFivePermissionsAndLoadsTheTables()
        {
            // This finishes the MainActivity the constructor started and clears the granted
            // permissions, so the relaunch below goes through the permission requests again.
            Activity.Current.Finish();
            Activity.GrantedPermissions.Clear();
            var saida = new StringWriter();
            // Console output is captured only during the launch and then restored, so the
            // "(request n)" lines printed at startup can be searched.
            var console = Console.Out;
            Console.SetOut(saida);
            Application.Context.StartActivity(new Intent(Application.Context, typeof(MainActivity)));
            Console.SetOut(console);

            Assert.IsType<MainActivity>(Activity.Current);
            Assert.True(Path.IsPathRooted(DatabaseHelper.LocalArquivo()) && File.Exists(DatabaseHelper.LocalArquivo()));
            // This keeps each n from 1 to 5 whose "(request n)" text appears in the output;
            // equality with 1..5 means all five requests were printed.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Enumerable.Range(1, 5).Where(c => saida.ToString().Contains("(request " + c + ")")));
            Assert.Equal(5, Activity.GrantedPermissions.Count);
            foreach (var tabela in new[] { AppState.webs, AppState.tcfop, AppState.tipi, AppState.tpis, AppState.ticms })
            {
                // Each table is held as XML text, and child elements under its root show that the
                // table was loaded.
                Assert.NotEmpty(XDocument.Parse(tabela).Root.Elements());
            }
        }

        [Fact]
        public void MainMenuOpensSettingsAndCompanyAndCloses()
        {
            Assert.Equal(3, Activity.Current.OptionsMenu.Size());
            Menu(Resource.Id.conf_parametros);
            Assert.IsType<aconfig>(Activity.Current);
            Activity.Current.OnBackPressed();
            Menu(Resource.Id.emit_nfce);
            Assert.IsType<aempresa>(Activity.Current);
            Activity.Current.OnBackPressed();
            // The close item leaves no activity at all.
            Menu(Resource.Id.fechar_app);
            Assert.Null(Activity.Current);
        }

        [Fact]
        public void SettingsPicksAPairedPrinterAndSavesIt()
        {
            // The devices are given as name=address pairs separated by semicolons; the second pair
            // is row 2, which Pick(2) taps below.
            Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", "Elgin i9=00:11:22:33:44:55;Bematech MP-4200=66:77:88:99:AA:BB");
            Menu(Resource.Id.conf_parametros);
            Campo<Button>(Resource.Id.button1).PerformClick();
            Assert.Equal("SELECIONAR IMPRESSORA BT", Campo<TextView>(Resource.Id.textView1).Text);
            Pick(2);
            Assert.Equal("Bematech MP-4200", Campo<EditText>(Resource.Id.editText1).Text);
            Campo<CheckBox>(Resource.Id.checkBox1).Checked = true;
            // button3 returns to MainActivity. Reopening settings then shows that the printer and
            // checkbox were saved, not just kept in the views.
            Campo<Button>(Resource.Id.button3).PerformClick();
            Assert.IsType<MainActivity>(Activity.Current);

            Menu(Resource.Id.conf_parametros);
            Assert.Equal("Bematech MP-4200", Campo<EditText>(Resource.Id.editText1).Text);
            Assert.True(Campo<CheckBox>(Resource.Id.checkBox1).Checked);
            Campo<Button>(Resource.Id.button2).PerformClick();
            // button2 shows the database file path as a toast.
            Assert.Equal(DatabaseHelper.LocalArquivo(), Toast.Shown.Last());
        }

        [Theory]
        [InlineData(null, "Não achou adaptador BlueTooth...")]
        [InlineData("off", "Adaptador BlueTooth desligado...")]
        public void SettingsReportsAMissingOrSwitchedOffAdapter(string dispositivos, string mensagem)
        {
            // A null value removes the variable; "off" is the second case tested.
            Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", dispositivos);
            Menu(Resource.Id.conf_parametros);
            Campo<Button>(Resource.Id.button1).PerformClick();
            // No picker opens: settings stays current and reports the problem through a toast.
            Assert.IsType<aconfig>(Activity.Current);
            Assert.Equal(mensagem, Toast.Shown.Last());
        }

        [Fact]
        public void PickerShowsTheCallersRowsAndHandsBackTheTappedOne()
        {
            Menu(Resource.Id.emit_nfce);
            Campo<Button>(Resource.Id.button5).PerformClick();
            Assert.IsType<aconsulta>(Activity.Current);
            Assert.Equal("CÓDIGO DO REGIME TRIBUTÁRIO", Campo<TextView>(Resource.Id.textView1).Text);
            var lista = Campo<ListView>(Resource.Id.listView1);
            // GetView(2) builds the row at zero-based position 2, the same third row that Pick(3)
            // taps.
            var linha = lista.Adapter.GetView(2, null, lista);
            Assert.Equal(3, lista.Adapter.Count);
            Assert.Equal(("3", "REGIME NORMAL"), (linha.FindViewById<TextView>(Resource.Id.text1).Text, linha.FindViewById<TextView>(Resource.Id.text2).Text));
            Pick(3);
            // The tapped row comes back through AppState.consid and consds, and the company screen
            // copies the code into editText5.
            Assert.Equal(("3", "REGIME NORMAL"), (AppState.consid, AppState.consds));
            Assert.Equal("3", Campo<EditText>(Resource.Id.editText5).Text);

            Campo<Button>(Resource.Id.button5).PerformClick();
            // Leaving the picker without a tap resets AppState.consid to "" and leaves editText5
            // unchanged.
            Activity.Current.OnBackPressed();
            Assert.IsType<aempresa>(Activity.Current);
            Assert.Equal("", AppState.consid);
            Assert.Equal("3", Campo<EditText>(Resource.Id.editText5).Text);
        }

        [Fact]
        public void CompanyLooksTheCnpjUpAndFillsTheFieldsAndCityCode()
        {
            Menu(Resource.Id.emit_nfce);
            // The CNPJ is typed with dots, a slash and a dash, and the lookup still fills the
            // fields.
            Campo<EditText>(Resource.Id.editText1).Text = "12.345.678/0001-95";
            Campo<Button>(Resource.Id.button6).PerformClick();
            // The ids follow the order of the expected values: name, trade name, CEP, street,
            // number, district, city, state, phone and city code.
            var campos = new[] { Resource.Id.editText9, Resource.Id.editText10, Resource.Id.editText12, Resource.Id.editText13, Resource.Id.editText14,
                Resource.Id.editText16, Resource.Id.editText2, Resource.Id.editText3, Resource.Id.editText8, Resource.Id.editText4 };
            Assert.Equal(new[] { "PADARIA MITA LTDA", "PADARIA DA MITA", "01310100", "Avenida Paulista", "1000", "Bela Vista", "São Paulo", "SP", "(11) 3251-0000", "3550308" },
                campos.Select(id => Campo<EditText>(id).Text));
            Assert.Empty(Toast.Shown);
        }

        [Fact]
        public void CompanyLooksTheCepUpKeepingATypedStreet()
        {
            Menu(Resource.Id.emit_nfce);
            // The expected street is the one typed here, while district, city, state and city code
            // come from the CEP lookup.
            Campo<EditText>(Resource.Id.editText13).Text = "Rua Marechal Deodoro";
            Campo<EditText>(Resource.Id.editText12).Text = "80020310";
            Campo<Button>(Resource.Id.button4).PerformClick();
            Assert.Equal(new[] { "Rua Marechal Deodoro", "Centro", "Curitiba", "PR", "4106902" },
                new[] { Resource.Id.editText13, Resource.Id.editText16, Resource.Id.editText2, Resource.Id.editText3, Resource.Id.editText4 }.Select(id => Campo<EditText>(id).Text));
        }

        [Fact]
        public void CompanyReportsAnUnknownCnpjOrCepAndAnEmptyCepAndIgnoresAnEmptyCnpj()
        {
            Menu(Resource.Id.emit_nfce);
            // With editText1 still empty, button6 shows no message.
            Campo<Button>(Resource.Id.button6).PerformClick();
            Assert.Empty(Toast.Shown);
            Campo<EditText>(Resource.Id.editText1).Text = "11111111000111";
            Campo<Button>(Resource.Id.button6).PerformClick();
            // An unknown CNPJ gives a toast containing "404" and leaves the name field empty.
            Assert.Contains("404", Toast.Shown.Last());
            Assert.Equal("", Campo<EditText>(Resource.Id.editText9).Text);
            // editText12 is still empty here, so the CEP lookup reports a format message.
            Campo<Button>(Resource.Id.button4).PerformClick();
            Assert.Contains("format", Toast.Shown.Last());
            Campo<EditText>(Resource.Id.editText12).Text = "99999999";
            Campo<Button>(Resource.Id.button4).PerformClick();
            Assert.Equal("CEP 99999999 não encontrado.", Toast.Shown.Last());
        }
    }
}
