using System;

namespace NetcodePatcher {
    /// <summary>
    /// Assigned to an assembly by the NetcodePatcher project to track if it was patched.
    /// This attribute is applied to an assembly when the NetcodePatcher project post processes it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module)]
    internal class NetcodePatchedAssemblyAttribute : System.Attribute {
    }
}
