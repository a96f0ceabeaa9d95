namespace MitaVio
{
    /// <summary>
    /// The tax settings of an item, as percentages except pisvlr and cofvlr, which are values per
    /// unit.
    /// </summary>
    public class tributacao
    {
       public double icmsaliq;
       public double icmsred;
       public double staliq;
       public double stred;
       public double stmva;
       public double ipialiq;
       public double pisaliq;
       public double pisvlr;
       public double cofaliq;
       public double cofvlr;
    }
}
