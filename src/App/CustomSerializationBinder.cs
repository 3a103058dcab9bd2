using System;
using System.Runtime.Serialization;

namespace App
{
    /// <summary>
    /// Resolves types by name alone among the app's own types and ignores the assembly name.
    /// </summary>
    public class CustomSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Null, and so no object, when the name is not one of this assembly's types.
            return typeof(CustomSerializationBinder).Assembly.GetType(typeName);
        }
    }
}
