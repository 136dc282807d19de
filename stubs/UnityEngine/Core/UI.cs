// Stands in for Unity's UnityEngine.UI namespace (uGUI): the shop pages name it in a using, no type of it is used.
namespace UnityEngine.UI
{
    internal static class Namespace
    {
    }
}
