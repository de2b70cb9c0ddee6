// Stand-in for an inspector attribute that keeps a number field at or above a minimum in the
// editor (used with no namespace by the program). It changes nothing at run time.
using System;

[AttributeUsage(AttributeTargets.Field)]
public sealed class MinValueAttribute : Attribute
{
    public MinValueAttribute(double minValue) { }
}
