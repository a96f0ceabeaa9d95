/*
 * Computes per-item ICMS, IPI, PIS and COFINS amounts for an invoice and renders each one as an
 * XML fragment string. Each method takes an index into AppState.items and reads any rates it needs
 * from the shared AppState.TaxSettings at the moment it is called. Calculating methods write their
 * bases and amounts back onto that item, and every method stores its fragment in the item's cicms,
 * cipi, cpis or ccofins field. Values are rounded to two decimals by formatting them with "0.00"
 * and parsing the text back. On any exception, including an index out of range, a method writes a
 * prefixed message to AppState.erro and returns false; otherwise it returns true. ICMS90,
 * ICMSSN900, PISOutr and COFINSOutr calculate nothing and only emit values already stored on the
 * item, so those values must be set before they run.
 */
using System;

namespace MitaVio
  {
    /// <summary>
    /// The class has no fields of its own, so all input and output passes through AppState, and
    /// calls for different items share only TaxSettings and erro.
    /// </summary>
    public static class gerarimpostos
      {
        /// <summary>
        ///     Formata CST para ICMS dos itens da nota.  
        /// </summary>
        public static bool ICMS00(int item)
          {
            // Calculates own ICMS only, with no reduction and no ST: the base is the item's
            // amounts and the tax is icmsaliq percent of it. Example: vprod 100.00, vfrete 10.00
            // and vdesc 5.00 give a base of 105.00 and, at 18%, ICMS of 18.90.
            string xml;
            double icmsaliq;
            double vc;
            double vicms;
            try
              {
                //Pega a aliquita de ICMS da tributaçao
                icmsaliq = AppState.TaxSettings.icmsaliq;
                //Calcula a base de icms do item (Valor do produto + frete + Seguro + outras despesas - desconto)
                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                // Rounding the base here makes the tax below use the two-decimal value rather than
                // the raw floating-point sum. A discount larger than the other amounts gives a
                // negative base, which passes through unchanged.
                vc = double.Parse(vc.ToString("0.00"));
                //Calcula o valor do icms
                vicms = vc * (icmsaliq / 100);
                vicms = double.Parse(vicms.ToString("0.00"));
                //Grava os resultados no item
                AppState.items[item].bicms = vc;
                AppState.items[item].vicms = vicms;
                //Monta o xml
                xml = "<ICMS00><orig>0</orig><CST>00</CST><modBC>3</modBC><vBC>" + AppState.FormatDouble(vc, "0.00") + "</vBC><pICMS>" + AppState.FormatDouble(icmsaliq, "0.00") + "</pICMS><vICMS>" + AppState.FormatDouble(vicms, "0.00") + "</vICMS></ICMS00>";
                AppState.items[item].cicms = xml;

                return true;
              }
            catch (Exception ex)
              {
                // The prefix names the failing method. Because erro is simply assigned, only the
                // most recent failure is kept.
                AppState.erro = "ICMS00: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para ICMS10 dos items da nota 
        /// </summary>
        public static bool ICMS10(int item)
          {
            // Computes own ICMS as in ICMS00 and adds ST. The ST base is the same item amount,
            // first reduced by stred percent and then raised by stmva percent. The ST owed is the
            // tax at staliq on that base minus the own ICMS.
            string xml;
            double icmsaliq;
            double vc;
            double vicms;
            double staliq;
            double stred;
            double stmva;
            double vcst;
            double vst;
            try
              {
                //--- ferifica de come tributa o icms
                icmsaliq = AppState.TaxSettings.icmsaliq;
                // The own-ICMS part matches ICMS00. vicms is kept because the ST amount further
                // down subtracts it.
                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                vicms = vc * (icmsaliq / 100);
                vicms = double.Parse(vicms.ToString("0.00"));
                AppState.items[item].bicms = vc;
                AppState.items[item].vicms = vicms;
                //--- Verifica como tributa o ICMSST
                staliq = AppState.TaxSettings.staliq;
                stred = AppState.TaxSettings.stred;
                stmva = AppState.TaxSettings.stmva;
                // The ST base is recomputed from the item amounts instead of being copied from vc.
                // Here the two are equal, because this method applies no own-base reduction.
                vcst = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vcst = double.Parse(vcst.ToString("0.00"));
                // The reduction runs before the MVA, and each step is rounded. Example: 100.00
                // with stred 10 and stmva 40 becomes 90.00 and then 126.00.
                if (stred > 0)
                  {
                    //Reduz o valor b.c
                    vcst = vcst * (1 - (stred / 100));
                    vcst = double.Parse(vcst.ToString("0.00"));
                  }
                if (stmva > 0)
                  {
                    //Aplica o mva
                    vcst = vcst + (vcst * (stmva / 100));
                    vcst = double.Parse(vcst.ToString("0.00"));
                  }
                //Calcula a st
                vst = vcst * (staliq / 100);
                vst = double.Parse(vst.ToString("0.00"));
                // Subtracting the own ICMS leaves the part still due by substitution. Example: a
                // base of 100.00 at 18% gives ICMS 18.00; with stmva 40 the ST base is 140.00 and
                // its tax at 18% is 25.20, so vst is 7.20. The difference is not rounded again,
                // and it can be negative if the own ICMS exceeds the ST tax.
                vst = vst - vicms;
                AppState.items[item].StBaseValue = vcst;
                AppState.items[item].StValue = vst;
                //Monta o xml
                xml = "<ICMS10><orig>0</orig><CST>10</CST><modBC>3</modBC><vBC>" + AppState.FormatDouble(vc, "0.00") + "</vBC><pICMS>" + AppState.FormatDouble(icmsaliq, "0.00") + "</pICMS><vICMS>" + AppState.FormatDouble(vicms, "0.00") + "</vICMS><modBCST>4</modBCST>";
                // pMVAST and pRedBCST appear only when their rates are positive, in that order,
                // between modBCST and vBCST.
                if (stmva > 0)
                  {
                    xml = xml + "<pMVAST>" + AppState.FormatDouble(stmva, "0.00") + "</pMVAST>";
                  }
                if (stred > 0)
                  {
                    xml = xml + "<pRedBCST>" + AppState.FormatDouble(stred, "0.00") + "</pRedBCST>";
                  }
                xml = xml + "<vBCST>" + AppState.FormatDouble(vcst, "0.00") + "</vBCST><pICMSST>" + AppState.FormatDouble(staliq, "0.00") + "</pICMSST><vICMSST>" + AppState.FormatDouble(vst, "0.00") + "</vICMSST></ICMS10>";
                AppState.items[item].cicms = xml;

                return true;
              }
              catch (Exception ex)
              {
                AppState.erro = "ICMS10: " + ex.Message;
                return false;
              }
           }
        /// <summary>
        ///   Formata CST para ICMS20 dos items da nota 
        /// </summary>
        public static bool ICMS20(int item)
          {
            // Calculates own ICMS on a base reduced by icmsred percent, with no ST. Both the
            // stored and the emitted base and ICMS are the reduced values.
            string xml;
            double icmsaliq;
            double vc;
            double vicms;
            double icmsred;
            double vicmsred;
            try
              {
                //--- Calcula o valor do icms do item
                icmsaliq = AppState.TaxSettings.icmsaliq;
                icmsred = AppState.TaxSettings.icmsred;
                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                vicms = vc * (icmsaliq / 100);
                vicms = double.Parse(vicms.ToString("0.00"));
                if (icmsred > 0)
                  {
                    //Reduz o valor b.c
                    vc = vc * (1 - (icmsred / 100));
                    vc = double.Parse(vc.ToString("0.00"));
                  }
                // vicmsred is the ICMS on the reduced base and is the value stored and emitted.
                // Example: 100.00 at 18% with icmsred 20 gives base 80.00 and ICMS 14.40.
                vicmsred = vc * (icmsaliq / 100);
                vicmsred = double.Parse(vicmsred.ToString("0.00"));
                vicms = vicms - vicmsred;
                vicms = double.Parse(vicms.ToString("0.00"));
                AppState.items[item].bicms = vc;

                AppState.items[item].vicms = vicmsred;
                // pRedBC is emitted even when the reduction is zero, in which case it prints 0.00
                // and the base stays unreduced. ICMS51 and ICMS70 include it only for a positive
                // reduction.
                xml = "<ICMS20><orig>0</orig><CST>20</CST><modBC>3</modBC><pRedBC>" + AppState.FormatDouble(icmsred, "0.00") + "</pRedBC><vBC>" + AppState.FormatDouble(vc, "0.00") + "</vBC><pICMS>" + AppState.FormatDouble(icmsaliq, "0.00") + "</pICMS><vICMS>" + AppState.FormatDouble(vicmsred, "0.00") + "</vICMS></ICMS20>";

                AppState.items[item].cicms = xml;

                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "ICMS20: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para ICMS30 dos items da nota 
        /// </summary>
        public static bool ICMS30(int item)
          {
            // Calculates ST only, with no own ICMS. The ST base is the item amount reduced by
            // stred and then raised by stmva, and the full tax at staliq is owed with nothing
            // subtracted. Example: 100.00 with stmva 40 and staliq 18 gives a base of 140.00 and
            // ST of 25.20. bicms and vicms are not written, so values left on the item by an
            // earlier call remain.
            string xml;
            double staliq;
            double vc;
            double vst;
            double stred;
            double stmva;
            try
              {
                //Verifica como tributa o ICMSST
                staliq = AppState.TaxSettings.staliq;
                stred = AppState.TaxSettings.stred;
                stmva = AppState.TaxSettings.stmva;
                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                if (stred > 0)
                  {
                    //Reduz o valor b.c
                    vc = vc * (1 - (stred / 100));
                    vc = double.Parse(vc.ToString("0.00"));
                  }
                if (stmva > 0)
                  {
                    //Aplica o mva
                    vc = vc + (vc * (stmva / 100));
                    vc = double.Parse(vc.ToString("0.00"));
                  }
                //Calcula a st
                vst = vc * (staliq / 100);
                vst = double.Parse(vst.ToString("0.00"));
                AppState.items[item].StBaseValue = vc;
                AppState.items[item].StValue = vst;
                //Monta o xml
                xml = "<ICMS30><orig>0</orig><CST>30</CST><modBCST>4</modBCST>";
                if (stmva > 0)
                  {
                    xml = xml + "<pMVAST>" + AppState.FormatDouble(stmva, "0.00") + "</pMVAST>";
                  }
                if (stred > 0)
                  {
                    xml = xml + "<pRedBCST>" + AppState.FormatDouble(stred, "0.00") + "</pRedBCST>";
                  }
                xml = xml + "<vBCST>" + AppState.FormatDouble(vc, "0.00") + "</vBCST><pICMSST>" + AppState.FormatDouble(staliq, "0.00") + "</pICMSST><vICMSST>" + AppState.FormatDouble(vst, "0.00") + "</vICMSST></ICMS30>";
                AppState.items[item].cicms = xml;

                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "ICMS30: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para ICMS40 dos items da nota 
        /// </summary>
        public static bool ICMS40(int item)
          {
            // Emits a fixed fragment with no amounts. None of the item's numeric tax fields are
            // changed, and an invalid index is the only failure possible.
            string xml;
            try
              {
                xml = "<ICMS40><orig>0</orig><CST>40</CST></ICMS40>";
                AppState.items[item].cicms = xml;

                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "ICMS40: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para ICMS41 dos items da nota 
        /// </summary>
        public static bool ICMS41(int item)
          {
            // Uses the same ICMS40 element as ICMS40 and differs only in carrying CST 41. No
            // amounts are calculated or reset.
            string xml;
            try
              {
                xml = "<ICMS40><orig>0</orig><CST>41</CST></ICMS40>";
                AppState.items[item].cicms = xml;

                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "ICMS41: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para ICMS50 dos items da nota 
        /// </summary>
        public static bool ICMS50(int item)
          {
            // Also uses the ICMS40 element, here with CST 50. No amounts are calculated or reset.
            string xml;
            try
              {
                xml = "<ICMS40><orig>0</orig><CST>50</CST></ICMS40>";
                AppState.items[item].cicms = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "ICMS50: " + ex.Message;
                return false;
              }          
          }
        /// <summary>
        ///   Formata CST para ICMS51 dos items da nota 
        /// </summary>
        public static bool ICMS51(int item)
          {
            // Handles deferred ICMS. The tax on a base reduced by icmsred percent is split into a
            // deferred part and the remainder due now. The item's vicms receives the remainder and
            // vicmsdeson receives the deferred part.
            string xml;
            double icmsaliq;
            double vc;
            double vicms;
            double icmsred;
            double pdif;
            double vicmsdif;
            try
              {
                //Calcula o valor do icms 
                icmsaliq = AppState.TaxSettings.icmsaliq;
                icmsred = AppState.TaxSettings.icmsred;
                // The deferral percentage is read from the ST rate setting, staliq.
                pdif = AppState.TaxSettings.staliq;
                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                if (icmsred > 0)
                  {
                    //Reduz o valor b.c
                    vc = vc * (1 - (icmsred / 100));
                    vc = double.Parse(vc.ToString("0.00"));
                  }
                vicms = vc * (icmsaliq / 100);
                vicms = double.Parse(vicms.ToString("0.00"));
                // Example: a base of 100.00 at 18% gives operation ICMS of 18.00. With a setting
                // of 0 the deferred part is 18.00 and vICMS is 0.00. With 33.33 the deferred part
                // is 6.00 (5.9994 rounded) and 12.00 remains due.
                if (pdif == 0)
                  {
                    //Aliquota de diferimento, quando existir informar, quando nao hipoteticamente 100%
                    pdif = 100;
                  }
                // The deferred amount is derived from the already rounded operation tax, not
                // directly from the base.
                vicmsdif = vicms * (pdif / 100);
                vicmsdif = double.Parse(vicmsdif.ToString("0.00"));
                //Informa os resultados para o item
                AppState.items[item].bicms = vc;
                // The difference is stored without further rounding; both of its operands already
                // have two decimals.
                AppState.items[item].vicms = vicms - vicmsdif;
                AppState.items[item].vicmsdeson = vicmsdif;
                //Monta o xml
                xml = "<ICMS51><orig>0</orig><CST>51</CST><modBC>3</modBC>";
                if (icmsred > 0)
                  {
                    xml = xml + "<pRedBC>" + AppState.FormatDouble(icmsred, "0.00") + "</pRedBC>";
                  }
                // vICMSOp carries the full operation tax, vICMSDif the deferred part and vICMS the
                // remainder. pDif shows 100.00 when the setting was zero.
                xml = xml + "<vBC>" + AppState.FormatDouble(vc, "0.00") + "</vBC><pICMS>" + AppState.FormatDouble(icmsaliq, "0.00") + "</pICMS><vICMSOp>" + AppState.FormatDouble(vicms, "0.00") + "</vICMSOp><pDif>" + AppState.FormatDouble(pdif, "0.00") + "</pDif><vICMSDif>" + AppState.FormatDouble(vicmsdif, "0.00") + "</vICMSDif><vICMS>" + AppState.FormatDouble(vicms - vicmsdif, "0.00") + "</vICMS></ICMS51>";
                AppState.items[item].cicms = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "ICMS51: " + ex.Message;
                return false;
              }
          }

        /// <summary>
        ///   Formata CST para ICMS60 dos items da nota 
        /// </summary>
        public static bool ICMS60(int item)
          {
            // Handles ICMS already collected by substitution. It zeroes the item's own base and
            // ICMS, reports the item amount as the retained ST base, and reports a retained ST
            // value of 0.00. StBaseValue and StValue keep whatever they held.
            string xml;
            double bc;
            try
              {
                //----Calcila o valor da nota
                bc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                // This base is computed only to be reported as the retained ST base; it does not
                // feed any tax in this method.
                bc = double.Parse(bc.ToString("0.00"));
                //Informa os resultados
                AppState.items[item].bicms = 0;
                AppState.items[item].vicms = 0;
                //Monta xml
                xml = "<ICMS60><orig>0</orig><CST>60</CST><vBCSTRet>" + AppState.FormatDouble(bc, "0.00") + "</vBCSTRet><vICMSSTRet>" + AppState.FormatDouble(0, "0.00") + "</vICMSSTRet></ICMS60>";
                AppState.items[item].cicms = xml;

                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "ICMS60: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para ICMS70 dos items da nota 
        /// </summary>
        public static bool ICMS70(int item)
          {
            // Calculates own ICMS on a base reduced by icmsred, plus ST. The ST base starts from
            // the unreduced item amount, is reduced by stred and then raised by stmva. The ST owed
            // is its tax at staliq minus the own ICMS.
            string xml;
            double icmsaliq;
            double vc;
            double vicms;
            double icmsred;
            double staliq;
            double stred;
            double stmva;
            double vcst;
            double vicmsst;
            try
              {
                //Verifica como tributa o icms
                icmsaliq = AppState.TaxSettings.icmsaliq;
                icmsred = AppState.TaxSettings.icmsred;
                //calcula o valor do icms
                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                if(icmsred > 0)
                {
                    //Reduz o valor b.c
                    vc = vc * (1 - (icmsred / 100));
                    vc = double.Parse(vc.ToString("0.00"));
                }
                vicms = vc * (icmsaliq / 100); 
                vicms = double.Parse(vicms.ToString("0.00"));
                AppState.items[item].bicms = vc;
                AppState.items[item].vicms = vicms;
                //Verifica como tributa o ICMSst
                staliq = AppState.TaxSettings.staliq;
                stred = AppState.TaxSettings.stred;
                stmva = AppState.TaxSettings.stmva;
                // Starting again from the raw amount keeps icmsred out of the ST base; only stred
                // reduces it.
                vcst = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vcst = double.Parse(vcst.ToString("0.00"));
                if (stred > 0)
                  {
                    //Reduz o valor b.c
                    vcst = vcst * (1 - (stred / 100));
                    vcst = double.Parse(vcst.ToString("0.00"));
                  }
                if (stmva > 0)
                  {
                    //Aplica o mva
                    vcst = vcst + (vcst * (stmva / 100));
                    vcst = double.Parse(vcst.ToString("0.00"));
                  }
                //Calcula a st
                vicmsst = vcst * (staliq / 100);
                vicmsst = double.Parse(vicmsst.ToString("0.00"));
                // Example: 100.00 with icmsred 20 at 18% gives an own base of 80.00 and ICMS of
                // 14.40. With stmva 40 and staliq 18 the ST base is 140.00 and its tax is 25.20,
                // so 10.80 is due.
                vicmsst = vicmsst - vicms;
                //Informa os resultados para o item
                AppState.items[item].StBaseValue = vcst;
                AppState.items[item].StValue = vicmsst;
                //Monta o xml
                xml = "<ICMS70><orig>0</orig><CST>70</CST><modBC>3</modBC>";
                // Unlike ICMS20, pRedBC is written only when the reduction is positive.
                if (icmsred > 0)
                {
                    xml = xml + "<pRedBC>" + AppState.FormatDouble(icmsred, "0.00") + "</pRedBC>";
                }
                xml = xml + "<vBC>" + AppState.FormatDouble(vc, "0.00") + "</vBC><pICMS>" + AppState.FormatDouble(icmsaliq, "0.00") + "</pICMS><vICMS>" + AppState.FormatDouble(vicms, "0.00") + "</vICMS><modBCST>4</modBCST>";
                if (stmva > 0)
                  {
                    xml = xml + "<pMVAST>" + AppState.FormatDouble(stmva, "0.00") + "</pMVAST>";
                  }
                if (stred > 0)
                  {
                    xml = xml + "<pRedBCST>" + AppState.FormatDouble(stred, "0.00") + "</pRedBCST>";
                  }
                xml = xml + "<vBCST>" + AppState.FormatDouble(vcst, "0.00") + "</vBCST><pICMSST>" + AppState.FormatDouble(staliq, "0.00") + "</pICMSST><vICMSST>" + AppState.FormatDouble(vicmsst, "0.00") + "</vICMSST></ICMS70>";
                AppState.items[item].cicms = xml;

                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "ICMS70: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para ICMS90 dos items da nota 
        /// </summary>
        public static bool ICMS90(int item)
          {
            // Calculates nothing. It formats whatever bicms, vicms, StBaseValue and StValue
            // already hold on the item, so those values must be set first, for example by another
            // method in this class or by the caller. Each group appears only when its base is
            // positive, and both rates are always emitted as 0.00.
            string xml;
            double vbc;
            double vicms;
            double vbcst;
            double vicmsst;
            try
              {
                // The values come straight from the item, so whatever an earlier method stored on
                // the same item is what appears here.
                vbc = AppState.items[item].bicms;
                // Rounding before the greater-than-zero tests makes a base below 0.005, such as
                // 0.004, count as zero and drop its group.
                vbc = double.Parse(vbc.ToString("0.00"));
                vicms = AppState.items[item].vicms;
                vicms = double.Parse(vicms.ToString("0.00"));
                vbcst = AppState.items[item].StBaseValue;
                vbcst = double.Parse(vbcst.ToString("0.00"));
                vicmsst = AppState.items[item].StValue;
                vicmsst = double.Parse(vicmsst.ToString("0.00"));
                //Monta xml
                xml = "<ICMS90><orig>0</orig><CST>90</CST>";
                if (vbc > 0)
                {
                    xml = xml + "<modBC>3</modBC><vBC>" + AppState.FormatDouble(vbc, "0.00") + "</vBC><pICMS>" + AppState.FormatDouble(0, "0.00") + "</pICMS><vICMS>" + AppState.FormatDouble(vicms, "0.00") + "</vICMS>";
                }
                if (vbcst > 0)
                {
                    xml = xml + "<modBCST>4</modBCST><vBCST>" + AppState.FormatDouble(vbcst, "0.00") + "</vBCST><pICMSST>" + AppState.FormatDouble(0, "0.00") + "</pICMSST><vICMSST>" + AppState.FormatDouble(vicmsst, "0.00") + "</vICMSST>";
                }
                xml = xml + "</ICMS90>";
                AppState.items[item].cicms = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "ICMS90: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para ICMSSN101 dos items da nota 
        /// </summary>
        public static bool ICMSSN101(int item)
          {
            // Emits a CSOSN 101 credit fragment. The credit is icmsaliq percent of the item
            // amount; it is stored in vcredicms and emitted alongside the rate, which is shown as
            // pCredSN. bicms and vicms are not touched.
            string xml;
            double icmsaliq;
            double vc;
            double vcred;
            try
              {
                //Verifica o valor do icms
                icmsaliq = AppState.TaxSettings.icmsaliq;

                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                // Example: an item amount of 200.00 at a rate of 2.5 gives a credit of 5.00.
                vcred = vc * (icmsaliq / 100);
                vcred = double.Parse(vcred.ToString("0.00"));
                AppState.items[item].vcredicms = vcred;
                //Monta o xml

                xml = "<ICMSSN101><orig>0</orig><CSOSN>101</CSOSN><pCredSN>" + AppState.FormatDouble(icmsaliq, "0.00") + "</pCredSN><vCredICMSSN>" + AppState.FormatDouble(vcred, "0.00") + "</vCredICMSSN></ICMSSN101>";                
                AppState.items[item].cicms = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "ICMSSN101: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para ICMSSN102 dos items da nota 
        /// </summary>
        public static bool ICMSSN102(int item, int cst)
          {
            // Emits an ICMSSN102 element for whatever code is passed in cst, padded to three
            // digits: 103 stays 103 and 3 becomes 003. No amounts are calculated or reset.
            string xml;
            try
              {
                xml = "<ICMSSN102><orig>0</orig><CSOSN>" + cst.ToString("000") + "</CSOSN></ICMSSN102>";
                AppState.items[item].cicms = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "ICMSSN102: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para ICMSSN201 dos items da nota 
        /// </summary>
        public static bool ICMSSN201(int item)
          {
            // Uses the same ST calculation as ICMS30, under CSOSN 201. The item amount is reduced
            // and then the MVA is applied, and the full tax at staliq is stored in StBaseValue and
            // StValue. No own ICMS is read or written.
            string xml;
            double staliq;
            double stred;
            double stmva;
            double vc;
            double vicmsst;
            try
              {

                //Verifica como tributa
                staliq = AppState.TaxSettings.staliq;
                stred = AppState.TaxSettings.stred;
                stmva = AppState.TaxSettings.stmva;
                // When both stred and stmva are zero, the ST base equals the item amount.
                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                if (stred > 0)
                  {
                    //Reduz o valor b.c
                    vc = vc * (1 - (stred / 100));
                    vc = double.Parse(vc.ToString("0.00"));
                  }
                if (stmva > 0)
                  {
                    //Aplica o mva
                    vc = vc + (vc * (stmva / 100));
                    vc = double.Parse(vc.ToString("0.00"));
                  }
                //Calcula a st
                vicmsst = vc * (staliq / 100);
                vicmsst = double.Parse(vicmsst.ToString("0.00"));
                AppState.items[item].StBaseValue = vc;
                AppState.items[item].StValue = vicmsst;
                //Monta o xml

                xml = "<ICMSSN201><orig>0</orig><CSOSN>201</CSOSN><modBCST>4</modBCST>";
                if (stmva > 0)
                  {
                    xml = xml + "<pMVAST>" + AppState.FormatDouble(stmva, "0.00") + "</pMVAST>";
                  }
                if (stred > 0)
                  {
                    xml = xml + "<pRedBCST>" + AppState.FormatDouble(stred, "0.00") + "</pRedBCST>";
                  }
                xml = xml + "<vBCST>" + AppState.FormatDouble(vc, "0.00") + "</vBCST><pICMSST>" + AppState.FormatDouble(staliq, "0.00") + "</pICMSST><vICMSST>" + AppState.FormatDouble(vicmsst, "0.00") + "</vICMSST></ICMSSN201>";
                AppState.items[item].cicms = xml;

                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "ICMSSN201: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para ICMSSN202 dos items da nota 
        /// </summary>
        public static bool ICMSSN202(int item)
          {
            // Calculates ST as in ICMS70, but the own ICMS is computed on the icmsred-reduced base
            // only so that it can be subtracted from the ST owed. The ST base starts from the
            // unreduced amount.
            string xml;
            double icmsaliq;
            double icmsred;
            double vc;
            double vicms;
            double staliq;
            double stred;
            double stmva;
            double vcst;
            double vicmsst;
            try
              {
                //----Verifica o valor do icms
                icmsaliq = AppState.TaxSettings.icmsaliq;
                icmsred = AppState.TaxSettings.icmsred;
                // This reduced own base is never stored, so bicms and vicms keep whatever they
                // held.
                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                if (icmsred > 0)
                  {
                    //Reduz o valor b.c
                    vc = vc * (1 - (icmsred / 100));
                    vc = double.Parse(vc.ToString("0.00"));
                  }
                // vicms is used only to reduce the ST amount; it is not stored on the item nor
                // emitted.
                vicms = vc * (icmsaliq / 100);
                vicms = double.Parse(vicms.ToString("0.00"));
                //--- Verifica como tributa o ICMSst
                staliq = AppState.TaxSettings.staliq;
                stred = AppState.TaxSettings.stred;
                stmva = AppState.TaxSettings.stmva;
                vcst = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vcst = double.Parse(vcst.ToString("0.00"));
                if (stred > 0)
                  {
                    //Reduz o valor B.C
                    vcst = vcst * (1 - (stred / 100));
                    vcst = double.Parse(vcst.ToString("0.00"));
                  }
                if (stmva > 0)
                  {
                    //Aplica o MVA
                    vcst = vcst + (vcst * (stmva / 100));
                    vcst = double.Parse(vcst.ToString("0.00"));
                  }
                //Calcula a ST
                vicmsst = vcst * (staliq / 100);
                // Here the subtraction happens before rounding, unlike in ICMS10 and ICMS70, so
                // the result ends at two decimals. Example: 100.00 at 18% with stmva 40 and staliq
                // 18 gives 25.20 minus 18.00, which is 7.20.
                vicmsst = vicmsst - vicms;
                vicmsst = double.Parse(vicmsst.ToString("0.00"));
                //Informa os resultados
                AppState.items[item].StBaseValue = vcst;
                AppState.items[item].StValue = vicmsst;
                //Monta o xml
                
                xml = "<ICMSSN202><orig>0</orig><CSOSN>202</CSOSN>";
                xml = xml + "<modBCST>4</modBCST>";
                if (stmva > 0)
                {
                    xml = xml + "<pMVAST>" + AppState.FormatDouble(stmva, "0.00") + "</pMVAST>";
                }
                if (stred > 0)
                {
                    xml = xml + "<pRedBCST>" + AppState.FormatDouble(stred, "0.00") + "</pRedBCST>";
                }
                xml = xml + "<vBCST>" + AppState.FormatDouble(vcst, "0.00") + "</vBCST><pICMSST>" + AppState.FormatDouble(staliq, "0.00") + "</pICMSST><vICMSST>" + AppState.FormatDouble(vicmsst, "0.00") + "</vICMSST></ICMSSN202>";
                AppState.items[item].cicms = xml;

                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "ICMSSN202: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para ICMSSN500 dos items da nota 
        /// </summary>
        public static bool ICMSSN500(int item)
          {
            // The CSOSN 500 counterpart of ICMS60. It zeroes bicms and vicms, reports the item
            // amount as the retained ST base, and reports 0.00 retained.
            string xml;
            double vc;
            try
              {
                //Calcula a b.c
                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                //Informa os resultados
                AppState.items[item].bicms = 0;
                AppState.items[item].vicms = 0;
                //Monta o xml
                xml = "<ICMSSN500><orig>0</orig><CSOSN>500</CSOSN><vBCSTRet>" + AppState.FormatDouble(vc, "0.00") + "</vBCSTRet><vICMSSTRet>" + AppState.FormatDouble(0, "0.00") + "</vICMSSTRet></ICMSSN500>";
                AppState.items[item].cicms = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "ICMS500: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para ICMSSN900 dos items da nota 
        /// </summary>
        public static bool ICMSSN900(int item)
          {
            // The CSOSN 900 counterpart of ICMS90. It emits only stored values, includes each
            // group only when its base rounds above zero, and fixes both rates at 0.00.
            string xml;
            double vbc;
            double vicms;
            double vbcst;
            double vicmsst;
            try
              {
                vbc = AppState.items[item].bicms;
                vbc = double.Parse(vbc.ToString("0.00"));
                vicms = AppState.items[item].vicms;
                vicms = double.Parse(vicms.ToString("0.00"));
                vbcst = AppState.items[item].StBaseValue;
                vbcst = double.Parse(vbcst.ToString("0.00"));
                vicmsst = AppState.items[item].StValue;
                vicmsst = double.Parse(vicmsst.ToString("0.00"));
                //Monta o xml
                xml = "<ICMSSN900><orig>0</orig><CSOSN>900</CSOSN>";
                if (vbc > 0)
                {
                    xml = xml + "<modBC>3</modBC><vBC>" + AppState.FormatDouble(vbc, "0.00") + "</vBC><pICMS>" + AppState.FormatDouble(0, "0.00") + "</pICMS><vICMS>" + AppState.FormatDouble(vicms, "0.00") + "</vICMS>";
                }
                if (vbcst > 0)
                {
                    xml = xml + "<modBCST>4</modBCST><vBCST>" + AppState.FormatDouble(vbcst, "0.00") + "</vBCST><pICMSST>" + AppState.FormatDouble(0, "0.00") + "</pICMSST><vICMSST>" + AppState.FormatDouble(vicmsst, "0.00") + "</vICMSST>";
                }
                xml = xml + "</ICMSSN900>";
                AppState.items[item].cicms = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "ICMS900: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para IPITrib dos items da nota 
        /// </summary>
        public static bool IPITrib(int item, int cst)
          {
            // The IPI base here is only vprod minus vdesc; freight, insurance and other charges
            // are left out. Example: 100.00 less 10.00 at 5% gives a base of 90.00 and IPI of
            // 4.50. cst is padded to two digits, so 5 becomes 05, and cEnq is fixed at 999.
            string xml;
            double vc;
            double aliq;
            double vipi;
            try
              {
                vc = AppState.items[item].vprod - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                aliq = AppState.TaxSettings.ipialiq;
                vipi = vc * (aliq / 100);
                vipi = double.Parse(vipi.ToString("0.00"));
                AppState.items[item].vipi = vipi;
                xml = "<IPI><cEnq>999</cEnq><IPITrib><CST>" + cst.ToString("00") + "</CST><vBC>" + AppState.FormatDouble(vc, "0.00") + "</vBC><pIPI>" + AppState.FormatDouble(aliq, "0.00") + "</pIPI><vIPI>" + AppState.FormatDouble(vipi, "0.00") + "</vIPI></IPITrib></IPI>";
                AppState.items[item].cipi = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "IPITrib: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para IPINT dos items da nota 
        /// </summary>
        public static bool IPINT(int item, int cst)
          {
            // Zeroing vipi keeps an earlier IPITrib result on this item from remaining. The
            // fragment carries only the two-digit code.
            string xml;
            try
              {
                AppState.items[item].vipi = 0;
                xml = "<IPI><cEnq>999</cEnq><IPINT><CST>" + cst.ToString("00") + "</CST></IPINT></IPI>";
                AppState.items[item].cipi = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "IPINT: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para PISAliq dos items da nota 
        /// </summary>
        public static bool PISAliq(int item, int cst)
          {
            // Calculates percentage PIS on the full item amount, meaning the product plus freight,
            // insurance and other charges, less the discount. Example: 100.00 at 1.65% gives 1.65,
            // which is stored in vpis.
            string xml;
            double vc;
            double pr;
            double vpis;
            try
              {
                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                pr = AppState.TaxSettings.pisaliq;
                vpis = vc * (pr / 100);
                vpis = double.Parse(vpis.ToString("0.00"));
                AppState.items[item].vpis = vpis;
                xml = "<PIS><PISAliq><CST>" + cst.ToString("00") + "</CST><vBC>" + AppState.FormatDouble(vc, "0.00") + "</vBC><pPIS>" + AppState.FormatDouble(pr, "0.00") + "</pPIS><vPIS>" + AppState.FormatDouble(vpis, "0.00") + "</vPIS></PISAliq></PIS>";
                AppState.items[item].cpis = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "PISAliq: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para PISQtde dos items da nota 
        /// </summary>
        public static bool PISQtde(int item)
          {
            // Calculates per-unit PIS: the unit value pisvlr, rounded to two decimals, multiplied
            // by the item quantity. CST is fixed at 03, whatever the item carries.
            string xml;
            double vc;
            double pr;
            double vpis;
            try
              {
                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                pr = AppState.TaxSettings.pisvlr;
                pr = double.Parse(pr.ToString("0.00"));
                // qcom is not rounded, so the product can carry more decimals until it is rounded
                // on the next line. Example: 3.333 times 0.30 is 0.9999, which becomes 1.00; 2.5
                // times 0.30 gives 0.75.
                vpis = AppState.items[item].qcom * pr;
                vpis = double.Parse(vpis.ToString("0.00"));
                AppState.items[item].vpis = vpis;
                // The quantity is printed with three decimals, while the unit value and the amount
                // use two.
                xml = "<PIS><PISQtde><CST>03</CST><qBCProd>" + AppState.FormatDouble(AppState.items[item].qcom, "0.000") + "</qBCProd><vAliqProd>" + AppState.FormatDouble(pr, "0.00") + "</vAliqProd><vPIS>" + AppState.FormatDouble(vpis, "0.00") + "</vPIS></PISQtde></PIS>";
                AppState.items[item].cpis = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "PISQtde: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para PISNT dos items da nota 
        /// </summary>
        public static bool PISNT(int item, int cst)
          {
            // Zeroing vpis also means that a later PISOutr call on this item reports 0.00.
            string xml;
            try
              {
                AppState.items[item].vpis = 0;
                xml = "<PIS><PISNT><CST>" + cst.ToString("00") + "</CST></PISNT></PIS>";
                AppState.items[item].cpis = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "PISNT: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para PISOutr dos items da nota 
        /// </summary>
        public static bool PISOutr(int item, int cst)
          {
            // Emits the vpis already on the item without calculating any tax. pPIS is always 0.00,
            // and vBC is the full item amount.
            string xml;
            double vc;
            double pr;
            double vpis;
            try
              {
                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                pr = 0;
                // Because vpis is read back from the item, the output depends on call order: it
                // shows whatever the last PIS method or the caller left there.
                vpis = AppState.items[item].vpis;
                vpis = double.Parse(vpis.ToString("0.00"));

                xml = "<PIS><PISOutr><CST>" + cst.ToString("00") + "</CST><vBC>" + AppState.FormatDouble(vc, "0.00") + "</vBC><pPIS>" + AppState.FormatDouble(pr, "0.00") + "</pPIS><vPIS>" + AppState.FormatDouble(vpis, "0.00") + "</vPIS></PISOutr></PIS>";
                AppState.items[item].cpis = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "PISOutr: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para COFINSAliq dos items da nota 
        /// </summary>
        public static bool COFINSAliq(int item, int cst)
          {
            // Works like PISAliq but uses cofaliq, storing the result in vcofins and the fragment
            // in ccofins. Example: 100.00 at 7.6% gives 7.60.
            string xml;
            double vc;
            double pr;
            double vcofins;
            try
              {
                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                pr = AppState.TaxSettings.cofaliq;
                vcofins = vc * (pr / 100);
                vcofins = double.Parse(vcofins.ToString("0.00"));
                AppState.items[item].vcofins = vcofins;
                xml = "<COFINS><COFINSAliq><CST>" + cst.ToString("00") + "</CST><vBC>" + AppState.FormatDouble(vc, "0.00") + "</vBC><pCOFINS>" + AppState.FormatDouble(pr, "0.00") + "</pCOFINS><vCOFINS>" + AppState.FormatDouble(vcofins, "0.00") + "</vCOFINS></COFINSAliq></COFINS>";
                AppState.items[item].ccofins = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "COFINSAliq: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para COFINSQtde dos items da nota 
        /// </summary>
        public static bool COFINSQtde(int item)
          {
            // Works like PISQtde but uses the unit value cofvlr times qcom; CST is fixed at 03 and
            // the quantity is printed with three decimals.
            string xml;
            double vc;
            double pr;
            double vcofins;
            try
              {
                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                pr = AppState.TaxSettings.cofvlr;
                pr = double.Parse(pr.ToString("0.00"));
                vcofins = AppState.items[item].qcom * pr;
                vcofins = double.Parse(vcofins.ToString("0.00"));
                AppState.items[item].vcofins = vcofins;
                xml = "<COFINS><COFINSQtde><CST>03</CST><qBCProd>" + AppState.FormatDouble(AppState.items[item].qcom, "0.000") + "</qBCProd><vAliqProd>" + AppState.FormatDouble(pr, "0.00") + "</vAliqProd><vCOFINS>" + AppState.FormatDouble(vcofins, "0.00") + "</vCOFINS></COFINSQtde></COFINS>";
                AppState.items[item].ccofins = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "COFINSQtde: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para COFINSNT dos items da nota 
        /// </summary>
        public static bool COFINSNT(int item, int cst)
          {
            // Zeroes vcofins, so a later COFINSOutr call reports 0.00. The fragment carries only
            // the two-digit code.
            string xml;
            try
              {
                AppState.items[item].vcofins = 0;
                xml = "<COFINS><COFINSNT><CST>" + cst.ToString("00") + "</CST></COFINSNT></COFINS>";
                AppState.items[item].ccofins = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "COFINSNT: " + ex.Message;
                return false;
              }
          }
        /// <summary>
        ///   Formata CST para COFINSOutr dos items da nota 
        /// </summary>
        public static bool COFINSOutr(int item, int cst)
          {
            // Works like PISOutr: it emits the stored vcofins with a 0.00 rate and the full item
            // amount as the base, calculating nothing.
            string xml;
            double vc;
            double pr;
            double vcofins;
            try
              {
                vc = AppState.items[item].vprod + AppState.items[item].vfrete + AppState.items[item].vseg + AppState.items[item].voutro - AppState.items[item].vdesc;
                vc = double.Parse(vc.ToString("0.00"));
                pr = 0;
                vcofins = AppState.items[item].vcofins;
                vcofins = double.Parse(vcofins.ToString("0.00"));
                xml = "<COFINS><COFINSOutr><CST>" + cst.ToString("00") + "</CST><vBC>" + AppState.FormatDouble(vc, "0.00") + "</vBC><pCOFINS>" + AppState.FormatDouble(pr, "0.00") + "</pCOFINS><vCOFINS>" + AppState.FormatDouble(vcofins, "0.00") + "</vCOFINS></COFINSOutr></COFINS>";
                AppState.items[item].ccofins = xml;
                return true;
              }
            catch (Exception ex)
              {
                AppState.erro = "COFINSOutr: " + ex.Message;
                return false;
              }
          }
    }
}
