namespace QuoteTest.Scripts.Messages
{
    /// <summary>
    /// Plain holder of an author and a quote text, built with object initializers.
    /// </summary>
    public partial class Quote
    {
    }
}
