using System;

/// <summary>
/// Marker for the code review: a class that may no longer be needed.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ConsiderRemovingClassAttribute : Attribute
{
}
