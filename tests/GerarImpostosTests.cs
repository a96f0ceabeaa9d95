/*
 * Checks the tax-group builders of gerarimpostos by setting the static AppState, calling one
 * builder for item 0, then reading both the computed values on the item and the XML fragment it
 * wrote. Each test runs on a fresh instance, so the constructor resets the shared settings, item
 * list and error text, and Dispose restores the culture. Under pt-BR every decimal in the expected
 * XML still uses a point.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MitaVio;
using Xunit;

namespace MitaVio.Tests
{
    /// <summary>
    /// The rules of the tax groups, run under pt-BR, whose decimal comma must not reach the XML.
    /// </summary>
    public class GerarImpostosTests : IDisposable
    {
        readonly CultureInfo cultura = CultureInfo.CurrentCulture;

        public GerarImpostosTests()
        {
            CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
            // Baseline used by most tests: 18% ICMS and ST, 10% ST reduction, 40% MVA, 10% IPI,
            // PIS 1.65% or 0.15 per unit, COFINS 7.6% or 0.7 per unit.
            AppState.TaxSettings = new tributacao { icmsaliq = 18, staliq = 18, stred = 10, stmva = 40, ipialiq = 10, pisaliq = 1.65, cofaliq = 7.6, pisvlr = 0.15, cofvlr = 0.7 };
            // Default item: product 100 and quantity 10, with no freight, insurance, other charges
            // or discount.
            AppState.items = new List<itemnota> { new itemnota { vprod = 100, qcom = 10 } };
            AppState.erro = "";
        }

        public void Dispose() => CultureInfo.CurrentCulture = cultura;

        static itemnota Item => AppState.items[0];

        [Fact]
        public void Icms00RoundsTheBaseOfProductFreightInsuranceAndOthersLessDiscount()
        {
            // Proves the pt-BR culture is active, so the point-decimal XML below shows that
            // formatting does not follow the current culture.
            Assert.Equal("1,50", 1.5.ToString("0.00"));
            AppState.items[0] = new itemnota { vprod = 120, vfrete = 5, vseg = 1, voutro = 0.45, vdesc = 3 };
            Assert.True(gerarimpostos.ICMS00(0));
            // 120 + 5 + 1 + 0.45 − 3 = 123.45, and 18% of that is 22.221, stored rounded as 22.22.
            Assert.Equal((123.45, 22.22), (Item.bicms, Item.vicms));
            Assert.Equal("<ICMS00><orig>0</orig><CST>00</CST><modBC>3</modBC><vBC>123.45</vBC><pICMS>18.00</pICMS><vICMS>22.22</vICMS></ICMS00>", Item.cicms);
        }

        [Fact]
        public void StBaseIsReducedThenRaisedByMvaAndTheStLessOwnIcms()
        {
            Assert.True(gerarimpostos.ICMS10(0));
            // The ST base is 100 reduced by 10% to 90, then raised by the 40% MVA to 126; ST is
            // 18% of 126 (22.68) less the own ICMS of 18, giving 4.68.
            Assert.Equal((100, 18, 126, 4.68), (Item.bicms, Item.vicms, Item.StBaseValue, Math.Round(Item.StValue, 2)));
            Assert.Contains("<pMVAST>40.00</pMVAST><pRedBCST>10.00</pRedBCST><vBCST>126.00</vBCST><pICMSST>18.00</pICMSST><vICMSST>4.68</vICMSST></ICMS10>", Item.cicms);

            AppState.TaxSettings.icmsred = 20;
            Assert.True(gerarimpostos.ICMS70(0));
            // icmsred lowers only the own base (80, ICMS 14.4); the ST base stays 126, so ST
            // becomes 22.68 − 14.4 = 8.28.
            Assert.Equal((80, 14.4, 126, 8.28), (Item.bicms, Item.vicms, Item.StBaseValue, Math.Round(Item.StValue, 2)));
            Assert.Contains("<pRedBC>20.00</pRedBC><vBC>80.00</vBC>", Item.cicms);
        }

        [Fact]
        public void Icms20ReducesTheBase()
        {
            AppState.TaxSettings.icmsred = 20;
            Assert.True(gerarimpostos.ICMS20(0));
            Assert.Equal((80, 14.4), (Item.bicms, Item.vicms));
            Assert.Contains("<pRedBC>20.00</pRedBC><vBC>80.00</vBC><pICMS>18.00</pICMS><vICMS>14.40</vICMS>", Item.cicms);
        }

        [Fact]
        public void Icms51DefersAllWhenNoPercentageIsSet()
        {
            // With staliq at 0 the full 18 of ICMS is deferred (pDif 100), leaving vICMS at 0 and
            // 18 in vicmsdeson.
            AppState.TaxSettings.staliq = 0;
            Assert.True(gerarimpostos.ICMS51(0));
            Assert.Equal((0, 18), (Item.vicms, Item.vicmsdeson));
            Assert.Contains("<vICMSOp>18.00</vICMSOp><pDif>100.00</pDif><vICMSDif>18.00</vICMSDif><vICMS>0.00</vICMS>", Item.cicms);
        }

        [Fact]
        public void SimplesNacionalCodes()
        {
            AppState.TaxSettings.icmsaliq = 2.5;
            Assert.True(gerarimpostos.ICMSSN101(0));
            Assert.Equal(2.5, Item.vcredicms);
            Assert.Contains("<pCredSN>2.50</pCredSN><vCredICMSSN>2.50</vCredICMSSN>", Item.cicms);

            // The second argument becomes the CSOSN written in the XML.
            Assert.True(gerarimpostos.ICMSSN102(0, 103));
            Assert.Equal("<ICMSSN102><orig>0</orig><CSOSN>103</CSOSN></ICMSSN102>", Item.cicms);

            AppState.TaxSettings.stred = 0;
            Assert.True(gerarimpostos.ICMSSN202(0));
            // Without reduction the ST base is 100 × 1.4 = 140; 18% of it is 25.2, less the 2.5
            // own ICMS at the 2.5% set above, giving 22.7.
            Assert.Equal((140, 22.7), (Item.StBaseValue, Item.StValue));
            Assert.Contains("<modBCST>4</modBCST><pMVAST>40.00</pMVAST><vBCST>140.00</vBCST><pICMSST>18.00</pICMSST><vICMSST>22.70</vICMSST>", Item.cicms);
        }

        [Fact]
        public void IpiBaseLeavesFreightOut()
        {
            AppState.items[0] = new itemnota { vprod = 100, vfrete = 10, vdesc = 5 };
            Assert.True(gerarimpostos.IPITrib(0, 50));
            // Freight stays out of the IPI base: 100 − 5 = 95, and 10% of that is 9.5.
            Assert.Equal(9.5, Item.vipi);
            Assert.Equal("<IPI><cEnq>999</cEnq><IPITrib><CST>50</CST><vBC>95.00</vBC><pIPI>10.00</pIPI><vIPI>9.50</vIPI></IPITrib></IPI>", Item.cipi);
        }

        [Fact]
        public void PisAndCofinsByRateAndByQuantity()
        {
            Assert.True(gerarimpostos.PISAliq(0, 1) && gerarimpostos.COFINSAliq(0, 1));
            Assert.Equal((1.65, 7.6), (Item.vpis, Item.vcofins));
            Assert.Equal("<PIS><PISAliq><CST>01</CST><vBC>100.00</vBC><pPIS>1.65</pPIS><vPIS>1.65</vPIS></PISAliq></PIS>", Item.cpis);
            Assert.Contains("<pCOFINS>7.60</pCOFINS><vCOFINS>7.60</vCOFINS>", Item.ccofins);

            Assert.True(gerarimpostos.PISQtde(0) && gerarimpostos.COFINSQtde(0));
            // By quantity, 10 units × 0.15 = 1.50 for PIS and 10 × 0.7 = 7.00 for COFINS; the
            // quantity is written with three decimals.
            Assert.Equal((1.5, 7), (Item.vpis, Item.vcofins));
            Assert.Equal("<PIS><PISQtde><CST>03</CST><qBCProd>10.000</qBCProd><vAliqProd>0.15</vAliqProd><vPIS>1.50</vPIS></PISQtde></PIS>", Item.cpis);
            Assert.Contains("<vAliqProd>0.70</vAliqProd><vCOFINS>7.00</vCOFINS>", Item.ccofins);
        }

        [Fact]
        public void WithoutTaxSettingsItReturnsFalseWithAPrefixedMessage()
        {
            // Without tax settings the builder reports failure by returning false and leaves a
            // message prefixed with its own name in AppState.erro.
            AppState.TaxSettings = null;
            Assert.False(gerarimpostos.ICMS00(0));
            Assert.StartsWith("ICMS00: ", AppState.erro);
        }
    }
}
