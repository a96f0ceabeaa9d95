/*
 * Feeds a ListView from a list of consulta rows: Count and the indexer read the list passed to the
 * constructor, and GetView fills the consitemL layout's text1 with the id and text2 with the
 * description.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace MitaVio
{
    /// <summary>
    /// Shows each row of the picker on two lines: the id, then the description.
    /// </summary>
    public class consultaadapter : BaseAdapter<consulta>
    {
        Activity contexto;
        List<consulta> lista;

        public consultaadapter(Activity contexto, List<consulta> lista)
        {
            this.contexto = contexto;
            this.lista = lista;
        }

        public override consulta this[int position]
        {
            get { return lista[position]; }
        }

        public override int Count
        {
            get { return lista.Count; }
        }

        public override long GetItemId(int position)
        {
            // The row id is the position itself, so it does not follow the data.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled convertView is refilled instead of inflating a new row; with null, as the
            // console runner passes, a new row is inflated on every call.
            View view = convertView ?? contexto.LayoutInflater.Inflate(Resource.Layout.consitemL, null);
            view.FindViewById<TextView>(Resource.Id.text1).Text = lista[position].id;
            view.FindViewById<TextView>(Resource.Id.text2).Text = lista[position].descricao;
            return view;
        }
    }
}
