// Stand-in for the Unity engine (attributes): SerializeField, ExecuteInEditMode, RequireComponent.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored here; Unity adds required components automatically.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}
