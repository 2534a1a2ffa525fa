using System;

namespace CfmShared.LocationConfiguration
{
    /// <summary>
    /// Takes the place of System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute in this
    /// namespace: the .NET Framework one has no Justification property (it came with .NET 5).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event, Inherited = false, AllowMultiple = false)]
    internal sealed class ExcludeFromCodeCoverageAttribute : Attribute
    {
        public string Justification { get; set; }
    }
}
