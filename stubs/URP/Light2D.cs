// Stand-in for URP's 2D light, plus one type each for the Rendering and Serialization namespaces the game imports.
using System;

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.Rendering { public enum ShadowCastingMode { Off, On } }

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute { }
}
