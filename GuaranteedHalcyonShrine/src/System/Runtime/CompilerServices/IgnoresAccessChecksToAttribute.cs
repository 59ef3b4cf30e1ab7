// Allows accessing non-public members of the specified assembly as if they were public.
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Declared here. AllowMultiple lets the assembly name several target assemblies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal sealed class IgnoresAccessChecksToAttribute : Attribute
    {
        public IgnoresAccessChecksToAttribute(string assemblyName)
        {
            AssemblyName = assemblyName;
        }

        public string AssemblyName { get; }
    }
}
