namespace PelveDor.NextStation
{
    /// <summary>
    /// Route type
    /// </summary>
    public enum LineStyle
    {
        //Sequential
        Sequencial,
        //branch
        Branch,
        //Cyclic
        Circle,
    }
}
