namespace MitaVio
{
    /// <summary>
    /// The invoice's totals.
    /// </summary>
    public class totaisnota
    {
    }
}
