/*
 * Declares an empty internal marker attribute, applied as Embedded to the nullable metadata
 * attributes.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
