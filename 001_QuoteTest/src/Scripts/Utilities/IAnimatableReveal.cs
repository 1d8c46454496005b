namespace QuoteTest.Scripts.Utilities
{
    /// <summary>
    /// A view that says whether it plays its reveal animation when shown.
    /// </summary>
    public interface IAnimatableReveal
    {
        bool Animate { get; }
    }
}
