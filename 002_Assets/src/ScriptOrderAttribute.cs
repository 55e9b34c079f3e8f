using System;

/// <summary>The script's place in the update order; lower runs earlier.</summary>
[AttributeUsage(AttributeTargets.Class)]
public class ScriptOrderAttribute : Attribute
{
    public ScriptOrderAttribute(int order)
    {
        Order = order;
    }

    public int Order { get; private set; }
}
