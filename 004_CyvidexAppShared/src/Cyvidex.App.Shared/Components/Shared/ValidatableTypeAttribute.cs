/*
 * Marker attribute for classes only; it carries no data.
 */
namespace Microsoft.Extensions.Validation.Embedded;

#pragma warning disable 1591

[global::System.AttributeUsage(global::System.AttributeTargets.Class)]
internal sealed class ValidatableTypeAttribute : global::System.Attribute
{
}
