/*
 * Declares a step contract that a flow initializes, asks whether it can advance or has a
 * successor, then finishes.
 */
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Packages.ReSharperXFGenerator;
using System;

namespace QuoteTest.Components.Login
{
    [DependencyAccessible]
    public interface ILoginStep
    {
        void Initialize(LoginSettings settings, string username, Action<object, EventArgs> goToNext);
        bool CanGoToNextStep();
        bool HasNextStep();
        void OnFinished();
    }
}
