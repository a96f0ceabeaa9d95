// Stand-in for Android's views and widgets (Mono.Android: Android.Views, Android.Widget), headless.
// Layouts and menus are inflated from the app's own resource XML (Resources/layout and
// Resources/menu beside its assembly), one view per element, ids through the Resource class that
// the app's ResourceDesigner attribute names, as Xamarin does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Android.Views
{
    public class View
    {
        public View(Context context)
        {
        }

        public int Id { get; set; }
        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public virtual View FindViewById(int id) => id == Id ? this : null;
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
    }

    public class ViewGroup : View
    {
        readonly List<View> filhos = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => filhos.Count;
        public View GetChildAt(int index) => filhos[index];
        public void AddView(View child) => filhos.Add(child);

        public override View FindViewById(int id) =>
            base.FindViewById(id) ?? filhos.Select(f => f.FindViewById(id)).FirstOrDefault(v => v != null);
    }

    public interface IMenuItem
    {
        int ItemId { get; }

        /// <summary>Stand-in's own: the item's title as the menu shows it.</summary>
        string Title { get; }
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
    }

    internal class Menu : IMenu
    {
        internal readonly List<IMenuItem> itens = new List<IMenuItem>();

        public int Size() => itens.Count;
        public IMenuItem GetItem(int index) => itens[index];
    }

    internal class MenuItem : IMenuItem
    {
        public int ItemId { get; init; }
        public string Title { get; init; }
    }

    public class MenuInflater
    {
        readonly Context contexto;

        public MenuInflater(Context context)
        {
            contexto = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var item in Recursos.Ler(contexto, "Menu", menuRes).Elements("item"))
            {
                ((Menu)menu).itens.Add(new MenuItem { ItemId = Recursos.Id(contexto, item), Title = (string)item.Attribute(Recursos.A + "title") });
            }
        }
    }

    public class LayoutInflater
    {
        readonly Context contexto;

        public LayoutInflater(Context context)
        {
            contexto = context;
        }

        /// <summary>
        /// The root argument is ignored in this stub: the new view is returned and never attached,
        /// whereas Android attaches it to a non-null root and returns that root.
        /// </summary>
        public View Inflate(int resource, ViewGroup root) => Criar(Recursos.Ler(contexto, "Layout", resource));

        View Criar(XElement elemento)
        {
            // Any element without a class of that name here, such as LinearLayout, becomes a plain
            // ViewGroup in this stub, where Android would create the real widget class or throw.
            var tipo = typeof(View).Assembly.GetType("Android.Widget." + elemento.Name.LocalName) ?? typeof(ViewGroup);
            var view = (View)Activator.CreateInstance(tipo, contexto);
            view.Id = Recursos.Id(contexto, elemento);
            if (view is TextView texto)
            {
                // Text and hint are kept exactly as written in the XML; this stub resolves no
                // "@string/" references, unlike Android.
                texto.Text = (string)elemento.Attribute(Recursos.A + "text") ?? "";
                texto.Hint = (string)elemento.Attribute(Recursos.A + "hint");
            }
            foreach (var filho in elemento.Elements())
            {
                ((ViewGroup)view).AddView(Criar(filho));
            }
            return view;
        }
    }

    static class Recursos
    {
        internal static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        static Type Classe(Context contexto, string tipo)
        {
            var app = contexto.GetType().Assembly;
            return app.GetType(app.GetCustomAttribute<ResourceDesignerAttribute>().FullName + "+" + tipo);
        }

        /// <summary>Reads the resource file of that kind ("Layout", "Menu") whose id is given.</summary>
        internal static XElement Ler(Context contexto, string tipo, int id)
        {
            var campo = Classe(contexto, tipo).GetFields().First(f => (int)f.GetValue(null) == id);
            var pasta = Path.Combine(Path.GetDirectoryName(contexto.GetType().Assembly.Location), "Resources", tipo.ToLowerInvariant());
            return XElement.Load(Path.Combine(pasta, campo.Name + ".xml"));
        }

        /// <summary>The value of an element's android:id ("@+id/name") in the app's Resource.Id; 0 without one.</summary>
        internal static int Id(Context contexto, XElement elemento)
        {
            var id = (string)elemento.Attribute(A + "id");
            return id == null ? 0 : (int)Classe(contexto, "Id").GetField(id.Substring(id.IndexOf('/') + 1)).GetValue(null);
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        /// <summary>Stand-in's own: every message shown so far.</summary>
        public static readonly List<string> Shown = new List<string>();

        string texto;

        /// <summary>
        /// The context and duration are ignored in this stub; Show prints the message at once and
        /// records it in Shown.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { texto = text };

        public void Show()
        {
            Shown.Add(texto);
            Console.WriteLine(texto);
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; } = "";
        public string Hint { get; set; }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CheckBox : Button
    {
        public CheckBox(Context context) : base(context) { }

        public bool Checked { get; set; }
        public void Toggle() => Checked = !Checked;
    }

    public interface IListAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : IListAdapter
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                // This stub keeps only the position, unlike Android's event args, which also carry
                // the parent, view and id.
                Position = position;
            }

            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }

        public IListAdapter Adapter { get; set; }
        public event EventHandler<ItemClickEventArgs> ItemClick;

        public bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return ItemClick != null;
        }
    }
}
