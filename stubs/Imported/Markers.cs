// Stand-in for outside libraries whose namespaces the program imports but never uses (a web
// request helper and a UI kit). A namespace exists only when it holds a type, so each has one
// internal marker class; nothing else is provided.
namespace Proyecto26
{
    // Marks the namespace imported by Core/Activation/ActivationController.cs.
    internal static class NamespaceMarker { }
}

namespace UnityUIKit
{
    // Marks the namespace imported by Default/InventoryCreator.cs and Default/ThermoTubeTest.cs.
    internal static class NamespaceMarker { }
}
