// Stand-in for the biometric SDK's standards namespace (Neurotec.Biometrics.Standards). The program
// imports the namespace but calls nothing in it; a namespace exists only through a type, so this
// one holds a single internal, empty marker.
namespace Neurotec.Biometrics.Standards
{
    internal static class NamespaceMarker
    {
    }
}
