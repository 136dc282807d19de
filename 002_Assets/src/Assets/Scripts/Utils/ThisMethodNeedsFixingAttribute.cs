using System;

/// <summary>
/// Marker for the code review: a method known to need fixing.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class ThisMethodNeedsFixingAttribute : Attribute
{
}
