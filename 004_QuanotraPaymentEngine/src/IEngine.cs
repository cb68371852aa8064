using System;

namespace Quanotra.Payment.Engine
{
    /// <summary>
    /// Interface commune des engines fournis par l'IEngineProvider
    /// </summary>
    public interface IEngine : IDisposable
    {
    }
}
