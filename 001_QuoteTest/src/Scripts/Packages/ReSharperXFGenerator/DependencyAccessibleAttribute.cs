using System;

namespace QuoteTest.Scripts.Packages.ReSharperXFGenerator
{
    /// <summary>
    /// Marks a contract that platform code implements and that is resolved through the dependency
    /// service.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
    public class DependencyAccessibleAttribute : Attribute
    {
    }
}
