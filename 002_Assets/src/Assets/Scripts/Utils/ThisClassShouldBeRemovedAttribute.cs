using System;

/// <summary>
/// Marker for the code review: a class that is to be removed.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ThisClassShouldBeRemovedAttribute : Attribute
{
}
