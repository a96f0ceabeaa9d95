/*
 * Generic list picker that shows AppState.lconsulta under the title in constt. A tap stores the
 * chosen row's trimmed id and descricao in consid and consds, then closes the screen.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Widget;

namespace MitaVio
{
    [Activity(Label = "Consultas", ScreenOrientation = ScreenOrientation.Landscape)]
    public class aconsulta : Activity
    {
        TextView ttitulo;
        ListView lv;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.consL);

            // These are cleared first, so a caller sees an empty consid when the user leaves
            // without tapping a row.
            AppState.consid = "";
            AppState.consds = "";

            ttitulo = FindViewById<TextView>(Resource.Id.textView1);
            lv = FindViewById<ListView>(Resource.Id.listView1);

            ttitulo.Text = AppState.constt.Trim();


            lv.Adapter = new consultaadapter(this, AppState.lconsulta);
            lv.ItemClick += (s, e) =>
            {
                AppState.consid = AppState.lconsulta[e.Position].id.Trim();
                AppState.consds = AppState.lconsulta[e.Position].descricao.Trim();
                Finish();
                return;
            };


        }
    }
}
