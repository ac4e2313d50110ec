// Stand-in for engine namespaces the game imports without using their types (engine): each holds
// one internal placeholder so the namespace exists. APIUpdating's MovedFrom attribute is real.
using System;

namespace UnityEngine.Playables { internal static class NamespacePlaceholder { } }

namespace UnityEngine.Video { internal static class NamespacePlaceholder { } }

namespace UnityEngine.U2D { internal static class NamespacePlaceholder { } }

namespace UnityEngine.UIElements { internal static class NamespacePlaceholder { } }

namespace UnityEngine.Experimental.GlobalIllumination { internal static class NamespacePlaceholder { } }

namespace UnityEngine.Scripting.APIUpdating
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate)]
    public class MovedFromAttribute : Attribute
    {
        public MovedFromAttribute(string sourceNamespace) : this(false, sourceNamespace, null, null) { }

        public MovedFromAttribute(bool autoUpdateAPI, string sourceNamespace = null, string sourceAssembly = null, string sourceClassName = null) { }
    }
}
