using System;
using System.Runtime.Serialization;

namespace App
{
    /// <summary>
    /// Resolves types by name alone and ignores the assembly name.
    /// </summary>
    public class CustomSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Type.GetType returns null when the name cannot be resolved.
            return Type.GetType(typeName);
        }
    }
}
