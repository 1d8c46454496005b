/*
 * Declares a single Rate operation for an implementer to provide.
 */
using QuoteTest.Scripts.Packages.ReSharperXFGenerator;

namespace QuoteTest.Scripts.Utilities.RateThisApp
{
    [DependencyAccessible]
    public interface RateThisAppDependecy
    {
        void Rate();
    }
}
