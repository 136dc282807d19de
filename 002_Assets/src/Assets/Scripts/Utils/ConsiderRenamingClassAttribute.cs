using System;

/// <summary>
/// Marker for the code review: a class whose name no longer says what it does.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ConsiderRenamingClassAttribute : Attribute
{
}
