namespace GameUI.RateUs
{
    /// <summary>
    /// Saved as its int; None, the first, is what a missing key reads.
    /// </summary>
    public enum RateUsState
    {
        None,
        Yes,
        No,
        Later
    }
}
