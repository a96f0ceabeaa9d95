// Stand-in for the LerCEP postal-code web service and its generated client (a Web Reference of
// the app, namespace MitaVio.LerCEP), which these machines cannot reach. GetCEP answers from the
// small table below, in the reply's XML shape; an unknown code throws, as the service's fault does.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace MitaVio.LerCEP
{
    public class CEP_Service
    {
        // CEP: street, district, city, state, IBGE city code.
        static readonly Dictionary<string, string[]> tabela = new Dictionary<string, string[]>
        {
            { "01310100", new[] { "Avenida Paulista", "Bela Vista", "São Paulo", "SP", "3550308" } },
            { "20040002", new[] { "Avenida Rio Branco", "Centro", "Rio de Janeiro", "RJ", "3304557" } },
            { "88010400", new[] { "Rua Felipe Schmidt", "Centro", "Florianópolis", "SC", "4205407" } },
            { "80020310", new[] { "Rua XV de Novembro", "Centro", "Curitiba", "PR", "4106902" } },
        };

        public string GetCEP(string cep)
        {
            if (!tabela.TryGetValue(cep.Trim(), out var e))
            {
                throw new Exception("CEP " + cep.Trim() + " não encontrado.");
            }
            return new XElement("CEP", new XElement("Logr", e[0]), new XElement("Bairro", e[1]), new XElement("Cidade", e[2]),
                new XElement("UF", e[3]), new XElement("CodMun", e[4])).ToString();
        }
    }
}
