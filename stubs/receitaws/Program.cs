// Stand-in for the CNPJ lookup web service that AppState.PesquisarOnline calls, which these
// machines cannot reach: a small HTTP server on 127.0.0.1 that answers GET <base><number> with the
// company of empresas.json whose CNPJ has the number's digits, as JSON in plain UTF-8, and an
// unknown number with 404. Run with a command, it serves while that command runs, with
// RECEITAWS_URL set to its base.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public static class ReceitaWS
{
    /// <summary>Starts the server on a free port and returns its base address.</summary>
    public static string Start()
    {
        var empresas = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "empresas.json"))).RootElement;
        var porta = new TcpListener(IPAddress.Loopback, 0);
        porta.Start();
        var url = "http://127.0.0.1:" + ((IPEndPoint)porta.LocalEndpoint).Port + "/v1/cnpj/";
        porta.Stop();
        var servidor = new HttpListener();
        servidor.Prefixes.Add(url);
        servidor.Start();
        Task.Run(() =>
        {
            while (true)
            {
                var contexto = servidor.GetContext();
                var numero = Digitos(contexto.Request.Url.AbsolutePath.Substring("/v1/cnpj/".Length));
                var empresa = empresas.EnumerateArray().FirstOrDefault(e => Digitos(e.GetProperty("cnpj").GetString()) == numero);
                contexto.Response.StatusCode = empresa.ValueKind == JsonValueKind.Undefined ? 404 : 200;
                var corpo = Encoding.UTF8.GetBytes(contexto.Response.StatusCode == 200 ? empresa.GetRawText() : "{\"status\":\"ERROR\"}");
                contexto.Response.ContentType = "application/json; charset=utf-8";
                contexto.Response.OutputStream.Write(corpo);
                contexto.Response.Close();
            }
        });
        return url;
    }

    static string Digitos(string texto) => new string(texto.Where(char.IsDigit).ToArray());

    static int Main(string[] args)
    {
        Environment.SetEnvironmentVariable("RECEITAWS_URL", Start());
        var comando = new ProcessStartInfo(args[0]);
        args.Skip(1).ToList().ForEach(comando.ArgumentList.Add);
        var processo = Process.Start(comando);
        processo.WaitForExit();
        return processo.ExitCode;
    }
}
