/*
 * Holds one invoice item: its codes, description and quantity, the amounts that are summed less
 * the discount to form most tax bases, and the fields the gerarimpostos methods fill. Those filled
 * fields are the computed bases, the tax values and one XML fragment per tax. String fields start
 * empty and numeric fields start at zero.
 */
namespace MitaVio
{
    public class itemnota
    {
       public string cprod = "";
       public string cean = "";
       public string xprod = "";
       public string NcmCode = "";
       public string NveCode = "";
       public string extipi = "";
       public string ucom = "";
       public string xped = "";
       public string cprodanp = "";
       public string codif = "";
       public int cfop;
       public double qcom;
       public double vuncom;
       public double vprod;
       public double vfrete;
       public double vseg;
       public double voutro;
       public double vdesc;
       public string ufcons = "";
       public int nitemped;
       public long tributacao;
       public double NaturalGasMixPercent;
       public double qtemp;
       public double vtottrib;
       public double vicms;
       public double vicmsdeson;
       public double vcredicms;
       public double bicms;
       public double StValue;
       public double StBaseValue;
       public double vipi;
       public double vpis;
       public double vcofins;
       /// <summary>
       /// Each of these holds a finished fragment, and each stays empty until its matching method
       /// runs.
       /// </summary>
       public string cicms = "";
       public string cpis = "";
       public string ccofins = "";
       public string cipi = "";
    }
}
