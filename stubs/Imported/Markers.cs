// Stand-in for outside libraries whose namespaces the program imports but never uses (a web
// request helper and a UI kit): a namespace exists only when it holds a type, so each has one
// internal marker class.
namespace Proyecto26
{
    internal static class NamespaceMarker { }
}

namespace UnityUIKit
{
    internal static class NamespaceMarker { }
}
