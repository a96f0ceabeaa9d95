/*
 * Company registration screen that fills its address and contact fields from two remote lookups.
 * The online button asks AppState.PesquisarOnline about the typed CNPJ and copies the names,
 * address and first phone into the fields. It then passes the cleaned CEP to the CEP web service
 * to get the city code. The CEP button queries that service directly, and the tax regime button
 * reuses the aconsulta picker through AppState. Failures are shown through AppState.MShow and do
 * not stop the screen.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Runtime;
using Android.Widget;
using Android.Content;
using System.Xml;
using System.Collections.Generic;
using MitaVio.LerCEP;
using Newtonsoft.Json;

namespace MitaVio
{
    [Activity(Label = "Cadastro de Empresa", ScreenOrientation = ScreenOrientation.Landscape)]
    public class aempresa : Activity
    {
        EditText ecnpj, eie, erazao, efantasia, ecep, eendereco, enumero, ecomplemento, ebairro, ecidade, euf, eibge;
        EditText efone, ecrt, etoken, ecsc;
        Button bgravar, bcert, bdados, bonline, bcep, bcrt;
        /// <summary>
        /// Holds the last CNPJ lookup result; in this code it is read only inside the online
        /// handler.
        /// </summary>
        CnpjLookupResult online;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.empL);

            ecnpj = FindViewById<EditText>(Resource.Id.editText1);
            eie = FindViewById<EditText>(Resource.Id.editText11);
            erazao = FindViewById<EditText>(Resource.Id.editText9);
            efantasia = FindViewById<EditText>(Resource.Id.editText10);

            ecep = FindViewById<EditText>(Resource.Id.editText12);
            eendereco = FindViewById<EditText>(Resource.Id.editText13);
            enumero = FindViewById<EditText>(Resource.Id.editText14);
            ecomplemento = FindViewById<EditText>(Resource.Id.editText15);
            ebairro = FindViewById<EditText>(Resource.Id.editText16);
            ecidade = FindViewById<EditText>(Resource.Id.editText2);
            euf = FindViewById<EditText>(Resource.Id.editText3);
            eibge = FindViewById<EditText>(Resource.Id.editText4);

            efone = FindViewById<EditText>(Resource.Id.editText8);
            ecrt = FindViewById<EditText>(Resource.Id.editText5);
            etoken = FindViewById<EditText>(Resource.Id.editText6);
            ecsc = FindViewById<EditText>(Resource.Id.editText7);


            bgravar = FindViewById<Button>(Resource.Id.button1);
            bcert = FindViewById<Button>(Resource.Id.button2);
            bdados = FindViewById<Button>(Resource.Id.button3);
            bcep = FindViewById<Button>(Resource.Id.button4);
            bcrt = FindViewById<Button>(Resource.Id.button5);
            bonline = FindViewById<Button>(Resource.Id.button6);

            bonline.Click += (s, e) =>
            {

                // An empty CNPJ does nothing and shows no message.
                if (ecnpj.Text.Trim() != "")
                {
                    try
                    {

                        // A null result leaves every field untouched.
                        online = AppState.PesquisarOnline(ecnpj.Text.Trim(), this);
                        if (online != null)
                        {
                            // Split runs before any field is written, so a null telefone throws
                            // into the outer catch and nothing is filled. From "(11)
                            // 1111-1111/(11) 2222-2222", the first number is kept after trimming.
                            string[] sfone = online.telefone.Split("/");

                            
                            // Both names are stored in upper case; the other values keep their
                            // case and are only trimmed.
                            erazao.Text = online.nome.ToUpper().Trim();
                            efantasia.Text = online.fantasia.ToUpper().Trim();

                            // The CEP is reduced to digits, so "01.310-100" becomes "01310100" and
                            // can pass the long.Parse check below.
                            ecep.Text = online.cep.Trim().Replace(".", "").Replace("-", "");
                            eendereco.Text = online.logradouro.Trim();
                            enumero.Text = online.numero.Trim();
                            // The complement is cleared rather than filled, so text from an
                            // earlier company does not remain.
                            ecomplemento.Text = "";
                            ebairro.Text = online.bairro.Trim();
                            ecidade.Text = online.municipio.Trim();
                            euf.Text = online.uf.Trim();
                            // Any failure here is swallowed, so the city code lookup below still
                            // runs.
                            try
                            {
                                efone.Text = sfone[0].Trim();
                            }
                            catch (Exception) { }
                            try
                            {
                                // This works only as a guard: empty or non-digit text throws
                                // FormatException, which skips the web call and lands in the catch
                                // below.
                                long.Parse(ecep.Text);
                                XmlDocument xmlc;
                                xmlc = new XmlDocument();
                                // With XmlResolver set to null, the document does not resolve
                                // external DTDs or entities named in the returned text.
                                xmlc.XmlResolver = null;
                                string sxmlc = "";
                                CEP_Service webservice = new CEP_Service();
                                sxmlc = webservice.GetCEP(ecep.Text);
                                xmlc.LoadXml(sxmlc);
                                // Item(0) is null when CodMun is absent, so reading InnerText
                                // throws into the catch, which clears the code.
                                eibge.Text = xmlc.GetElementsByTagName("CodMun").Item(0).InnerText.Trim();
                            }
                            catch (Exception ex1)
                            {
                                // A failed city-code lookup clears the field, so no earlier company's
                                // code stays beside the new city and state, and says why.
                                eibge.Text = "";
                                AppState.MShow(this, ex1.Message);
                            }


                        }

                    }
                    catch (Exception ex)
                    {
                        // Lookup errors and null result fields end up here. Any fields assigned
                        // before the failure keep their new values.
                        AppState.MShow(this, ex.Message);
                    }
                }


                return;
            };


            // This handler fills the address and neighbourhood only when they are empty, but it
            // always replaces the city, state and city code. For example, a typed street survives
            // a lookup, but the city is overwritten.
            bcep.Click += (s, e) => {
                try
                {
                    // This is the same digits-only guard, but the CEP is not cleaned first, so
                    // typing "01310-100" with a hyphen fails with a parse message.
                    long.Parse(ecep.Text);
                    XmlDocument xmlc;
                    xmlc = new XmlDocument();
                    xmlc.XmlResolver = null;
                    string sxmlc = "";
                    CEP_Service webservice = new CEP_Service();
                    sxmlc = webservice.GetCEP(ecep.Text);
                    xmlc.LoadXml(sxmlc);

                    // Each step depends on its tag being present. A missing tag makes Item(0) null
                    // and throws, while fields set by earlier steps stay filled.
                    sxmlc = xmlc.GetElementsByTagName("Logr").Item(0).InnerText.Trim();
                    if (sxmlc.Trim() != "" && eendereco.Text.Trim() == "")
                    {
                        eendereco.Text = sxmlc.Trim();
                    }


                    sxmlc = xmlc.GetElementsByTagName("Bairro").Item(0).InnerText.Trim();
                    if (sxmlc.Trim() != "" && ebairro.Text.Trim() == "")
                    {
                        ebairro.Text = sxmlc.Trim();
                    }


                    sxmlc = xmlc.GetElementsByTagName("Cidade").Item(0).InnerText.Trim();
                    ecidade.Text = sxmlc.Trim();

                    sxmlc = xmlc.GetElementsByTagName("UF").Item(0).InnerText.Trim();
                    euf.Text = sxmlc.Trim();

                    eibge.Text = xmlc.GetElementsByTagName("CodMun").Item(0).InnerText.Trim();

                }

                catch (Exception ex)
                {
                    AppState.MShow(this, ex.Message);
                }
                return;
            };


            bcrt.Click += (s, e) => {
                try
                {
                    // The options are rebuilt on each click with ids "1" to "3". The id, not the
                    // description, is what OnActivityResult puts in the CRT field.
                    AppState.lconsulta = new List<consulta>();
                    consulta c = new consulta();

                    c.id = "1";
                    c.descricao = "SIMPLES NACIONAL";
                    AppState.lconsulta.Add(c);

                    c = new consulta();
                    c.id = "2";
                    c.descricao = "SIMPLES EXCESSO RECEITA";
                    AppState.lconsulta.Add(c);

                    c = new consulta();
                    c.id = "3";
                    c.descricao = "REGIME NORMAL";
                    AppState.lconsulta.Add(c);

                    AppState.constt = "CÓDIGO DO REGIME TRIBUTÁRIO";
                    var intt = new Intent(this, typeof(aconsulta));
                    // Request code 1 matches the check in OnActivityResult. The pick comes back
                    // through AppState.consid, not through the Intent.
                    StartActivityForResult(intt, 1);
                }
                catch (Exception ex)
                {
                    AppState.MShow(this, ex.Message);
                }
            };



        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                // resultCode and data are not read. An empty consid, as aconsulta leaves it when
                // no row is tapped, keeps the current CRT text.
                if (requestCode == 1 && AppState.consid.Trim() != "")
                {
                    ecrt.Text = AppState.consid.Trim();
                }
            }
            catch (Exception ex)
            {
                AppState.MShow(this, ex.Message);
            }
        }


    }


    /// <summary>
    /// Holds a CNPJ lookup result returned by PesquisarOnline. This screen reads only nome,
    /// fantasia, telefone, cep, logradouro, numero, bairro, municipio and uf. Each of these must be
    /// non-null for the fill to complete.
    /// </summary>
    public class CnpjLookupResult
    {
        public List<Atividade> atividade_principal { get; set; }
        public string data_situacao { get; set; }
        public string nome { get; set; }
        public string uf { get; set; }
        public string telefone { get; set; }
        public string email { get; set; }
        public List<Atividade> atividades_secundarias { get; set; }
        public List<PartnerInfo> qsa { get; set; }
        public string situacao { get; set; }
        public string bairro { get; set; }
        public string logradouro { get; set; }
        public string numero { get; set; }
        public string cep { get; set; }
        public string municipio { get; set; }
        public string abertura { get; set; }
        public object natureza_juridica { get; set; }
        public string fantasia { get; set; }
        public string cnpj { get; set; }
        public string ultima_atualizacao { get; set; }
        public string status { get; set; }
        public string tipo { get; set; }
        public string complemento { get; set; }
        public string efr { get; set; }
        public string motivo_situacao { get; set; }
        public string situacao_especial { get; set; }
        public string data_situacao_especial { get; set; }
        public string capital_social { get; set; }
        public CBilling billing { get; set; }


    }



    /// <summary>
    /// A code and text pair, used in both the principal and secondary activity lists.
    /// </summary>
    public class Atividade
    {
        public string text { get; set; }
        public string code { get; set; }
    }

    public class PartnerInfo
    {
        public string qual { get; set; }
        public string nome { get; set; }
    }

    /// <summary>
    /// Two flags grouped under the billing property of a lookup result.
    /// </summary>
    public class CBilling
    {
        public bool free { get; set; }
        public bool database { get; set; }
    }


}
