// Stand-in for Unity's UIElements namespace (engine): the game imports it but uses none of its types.
namespace UnityEngine.UIElements
{
    internal static class UIElementsNamespace { }
}
