namespace MitaVio
{
    /// <summary>
    /// One row of the shared picker: the value handed back and its description.
    /// </summary>
    public class consulta
    {
       public string id = "";
       public string descricao = "";
    }
}
