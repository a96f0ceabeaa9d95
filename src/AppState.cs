/*
 * Holds app-wide static state shared by other code, such as invoice totals, items, tax settings
 * and lookup lists, plus helpers for dot-decimal formatting, toasts and an online CNPJ lookup. The
 * lookup fetches JSON over HTTP, deserializes it and reports failures through a toast.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using System.Net;
using System.Web;
using System.Text;
using MitaVio;
using Newtonsoft.Json;

namespace MitaVio
{
    public static class AppState
    {
        
        public static totaisnota totais;
        public static List<itemnota> items;
        public static tributacao TaxSettings;
        public static List<consulta> lconsulta;

        /// <summary>
        /// Formats with the current culture, then turns every comma into a dot; under a
        /// comma-decimal culture, 12.5 with "0.00" gives "12,50", then "12.50".
        /// </summary>
        public static string FormatDouble(double valor, string mascara)
        {
            return valor.ToString(mascara).Replace(",", ".");
        }

        public static void MShow(Context contexto, String texto)
        {
            Toast.MakeText(contexto, texto, ToastLength.Long).Show();
            Toast.MakeText(contexto, texto, ToastLength.Long).Show();
        }

        public static CnpjLookupResult PesquisarOnline(String cnpj, Context contexto)
        {
            // The RECEITAWS_URL environment variable overrides the base address; the trimmed CNPJ
            // is appended to it.
            string link = Environment.GetEnvironmentVariable("RECEITAWS_URL") ?? "https://www.receitaws.com.br/v1/cnpj/";
            CnpjLookupResult retorno=null;
            using WebClient clien = new WebClient();
            String dir = "";
            try
            {
                link = link + cnpj.Trim();
                dir = clien.DownloadString(new System.Uri(link));   // ler o conteudo do link
                retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<CnpjLookupResult>(dir);   // passa o conteudo do link para o retorno
                return retorno;
            }
            catch (Exception ex)
            {
                // Any failure, including a null CNPJ, a download error or bad JSON, is shown as a
                // toast and null is returned.
                MShow(contexto, ex.Message);
                return retorno;
            }

        }


        public static string erro = "";
        public static string webs = "";
        public static string ticms = "";
        public static string tpis = "";
        public static string tipi = "";
        public static string tcfop = "";

        public static string consid = "";
        public static string consds = "";
        public static string constt = "";

    }




}
