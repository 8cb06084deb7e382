namespace KinoStats.Helpers.RestGR
{
    /// <summary>
    /// Side bets of a draw; the winning column is the last digit (10 for 0) holding most numbers.
    /// </summary>
    public class Sidebets
    {
        public int winningColumn { get; set; }
    }
}
