// Stand-in for SerializableCallback (inspector-set method calls with a return value).
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

/// <summary>
/// A method chosen in the inspector: <see cref="target"/>, <see cref="methodName"/> and the fixed
/// arguments in <see cref="args"/>. <see cref="Invoke"/> calls it and returns its value.
/// </summary>
[Serializable]
public class SerializableCallback<TReturn>
{
    /// <summary>The object whose method is called.</summary>
    public UnityEngine.Object target;

    /// <summary>The name of the method (public or not) on the target.</summary>
    public string methodName;

    /// <summary>The arguments passed on each call; none when null.</summary>
    public object[] args;

    /// <summary>
    /// Calls the method on the target with the stored arguments and returns its result; an unset
    /// callback (no target or no method name) returns the default value.
    /// </summary>
    public TReturn Invoke()
    {
        if (target == null || string.IsNullOrEmpty(methodName))
        {
            return default;
        }
        object[] values = args ?? Array.Empty<object>();
        MethodInfo method = target.GetType()
            .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == values.Length
                && typeof(TReturn).IsAssignableFrom(m.ReturnType));
        if (method == null)
        {
            throw new MissingMethodException(target.GetType().Name, methodName);
        }
        try
        {
            return (TReturn)method.Invoke(target, values);
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
    }
}
