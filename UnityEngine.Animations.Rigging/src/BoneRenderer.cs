/*
 * Declares a component with no members of its own that can be attached to GameObjects.
 */
using UnityEngine.Scripting.APIUpdating;

namespace UnityEngine.Animations.Rigging
{
    /// <summary>
    /// Lets Unity map serialized references under the listed namespace onto this type.
    /// </summary>
    [MovedFrom("UnityEngine.Experimental.Animations.Rigging")]
    public class BoneRenderer : MonoBehaviour
    {
    }
}
