// Stand-in for an inspector attribute that keeps a number field at or above a minimum in the
// editor (used with no namespace by the program, so it is in the global namespace). It changes
// nothing at run time.
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class MinValueAttribute : Attribute
{
    public readonly double minValue;
    public MinValueAttribute(double minValue) { this.minValue = minValue; }
}
