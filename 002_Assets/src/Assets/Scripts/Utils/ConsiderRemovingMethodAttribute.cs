using System;

/// <summary>
/// Marker for the code review: a method that may no longer be needed.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class ConsiderRemovingMethodAttribute : Attribute
{
}
