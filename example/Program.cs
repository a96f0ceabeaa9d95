// The start: does Android's part for the app and no more. It launches the activity marked
// MainLauncher, then reads the user's actions from standard input, one a line, passes each on to
// the screen on top and prints that screen after it. Actions: show; menu; menu ID; type ID TEXT;
// click ID; check ID; pick N (row N of the screen's list, from 1); back.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using MitaVio;

// Takes the first type in the app's assembly whose Activity attribute has MainLauncher set; First
// throws if there is none.
var launcher = typeof(Resource).Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
Application.Context.StartActivity(new Intent(Application.Context, launcher));
Mostrar();
string linha;
// The loop ends when the last activity has finished and the stack is empty, or when input runs
// out.
while (Activity.Current != null && (linha = Console.ReadLine()) != null)
{
    // At most three parts, so the TEXT of "type ID TEXT" keeps its spaces; the trailing '\r' is
    // dropped for CRLF input.
    var partes = linha.TrimEnd('\r').Split(' ', 3);
    var tela = Activity.Current;
    try
    {
        switch (partes[0])
        {
            // "menu" alone only lists the items, and continue skips the redraw.
            case "menu" when partes.Length == 1:
                for (int i = 0; i < tela.OptionsMenu.Size(); i++)
                {
                    Console.WriteLine("  menu " + Nome(tela.OptionsMenu.GetItem(i).ItemId) + ": " + tela.OptionsMenu.GetItem(i).Title);
                }
                continue;
            case "menu":
                // The item is matched by its Resource.Id field name; no match makes First throw,
                // which the catch reports.
                tela.OnOptionsItemSelected(Enumerable.Range(0, tela.OptionsMenu.Size()).Select(tela.OptionsMenu.GetItem).First(m => Nome(m.ItemId) == partes[1]));
                break;
            case "type":
                // "type ID" with no text clears the field.
                Achar<EditText>(partes[1]).Text = partes.Length > 2 ? partes[2] : "";
                break;
            case "click":
                Achar<View>(partes[1]).PerformClick();
                break;
            case "check":
                Achar<CheckBox>(partes[1]).Toggle();
                break;
            case "pick":
                // Only the first ListView found depth-first is used; "pick 1" clicks position 0,
                // and the position also serves as the id.
                Listas(tela.ContentView).First().PerformItemClick(null, int.Parse(partes[1]) - 1, int.Parse(partes[1]) - 1);
                break;
            case "back":
                tela.OnBackPressed();
                break;
            case "show":
                break;
            default:
                Console.WriteLine("actions: show, menu, menu ID, type ID TEXT, click ID, check ID, pick N, back");
                continue;
        }
    }
    catch (Exception ex)
    {
        // A failed action leaves the screen as it was and is not redrawn.
        Console.WriteLine("cannot do '" + linha + "': " + ex.Message);
        continue;
    }
    // The action may have finished the last activity, leaving nothing to show.
    if (Activity.Current != null)
    {
        Mostrar();
    }
}

// An unknown name throws; a known id whose view is not on this screen gives null, and the caller's
// member access then throws into the catch.
T Achar<T>(string nome) where T : View =>
    Activity.Current.FindViewById<T>((int)(typeof(Resource.Id).GetField(nome)?.GetValue(null) ?? throw new ArgumentException("no view " + nome)));

// Reverse lookup: the first Resource.Id field holding that value, "-" when none does, as for views
// without an id.
string Nome(int id) => typeof(Resource.Id).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name ?? "-";

System.Collections.Generic.IEnumerable<ListView> Listas(View view) =>
    view is ListView lista ? new[] { lista } : view is ViewGroup grupo ? Enumerable.Range(0, grupo.ChildCount).SelectMany(i => Listas(grupo.GetChildAt(i))) : new ListView[0];

void Mostrar()
{
    var tela = Activity.Current;
    Console.WriteLine("== " + tela.GetType().GetCustomAttribute<ActivityAttribute>().Label + " ==");
    Percorrer(tela.ContentView, "  ");
}

void Percorrer(View view, string recuo)
{
    if (view is ListView lista)
    {
        Console.WriteLine(recuo + Nome(view.Id) + " ListView");
        // A list with no adapter prints no rows; rows are numbered from 1, as "pick" expects.
        for (int i = 0; i < (lista.Adapter?.Count ?? 0); i++)
        {
            // Each row is expected to be a group of TextViews, as consultaadapter's two-line rows
            // are.
            var linhas = (ViewGroup)lista.Adapter.GetView(i, null, lista);
            Console.WriteLine(recuo + "  " + (i + 1) + ". " + string.Join(" | ", Enumerable.Range(0, linhas.ChildCount).Select(j => ((TextView)linhas.GetChildAt(j)).Text)));
        }
    }
    else if (view is ViewGroup grupo)
    {
        for (int i = 0; i < grupo.ChildCount; i++)
        {
            // Groups print no line of their own, so their children appear flattened at the same
            // indent.
            Percorrer(grupo.GetChildAt(i), recuo);
        }
    }
    else
    {
        var texto = view as TextView;
        // Check boxes show "[x]" or "[ ]" before their text, and edit fields show their hint in
        // parentheses.
        var marca = view is CheckBox caixa ? (caixa.Checked ? "[x] " : "[ ] ") : "";
        var dica = texto is EditText && texto.Hint != null ? " (" + texto.Hint + ")" : "";
        Console.WriteLine(recuo + Nome(view.Id) + " " + view.GetType().Name + dica + ": " + marca + texto?.Text);
    }
}
