/*
 * Serializable base for settings objects: its constructors and GetObjectData add and read nothing,
 * so derived types must store their own state.
 */
using System;
using System.Runtime.Serialization;

namespace TELRARA.Framework.SettingsHash
{
    /// <summary>
    /// Base of serializable settings objects.
    /// </summary>
    [Serializable]
    public class GenericObject : ISerializable
    {
        public GenericObject()
        {
        }

        /// <summary>
        /// Serialization constructor that derived types can chain to from their own; it reads
        /// nothing from info.
        /// </summary>
        protected GenericObject(SerializationInfo info, StreamingContext context)
        {
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }
}
