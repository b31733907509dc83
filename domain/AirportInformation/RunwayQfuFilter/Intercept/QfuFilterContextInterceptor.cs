/*
 * Wraps service methods marked with QfuFilterContextAttribute so they run inside a fresh
 * QfuFilterContext, which QfuFilterContextInfo exposes to code such as
 * QfuManager.GetAvailableQfusAsync. The registrar attaches the interceptor only to services whose
 * implementation declares such a method. Unmarked calls on those services pass straight through.
 */
using System.Reflection;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;
using Volo.Abp.DependencyInjection;
using Volo.Abp.DynamicProxy;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Intercept;

public class QfuFilterContextInterceptor : AbpInterceptor, ITransientDependency
{
    public override async Task InterceptAsync(IAbpMethodInvocation invocation)
    {
        if (!IsMarked(invocation))
        {
            await invocation.ProceedAsync();
            return;
        }
        // The context is held until the awaited call completes, including its asynchronous
        // continuation. The using block disposes it when the call ends or throws.
        using (QfuFilterContextInfo.Use(new QfuFilterContext()))
        {
            await invocation.ProceedAsync();
        }
    }

    // An interface proxy reports the interface method; the attribute sits on the implementation's method.
    private static bool IsMarked(IAbpMethodInvocation invocation)
    {
        var method = invocation.Method;
        if (method.IsDefined(typeof(QfuFilterContextAttribute), true)) return true;
        // Finds an implementation method with the same name and the same parameter types in the
        // same order; the first match is used.
        var implementation = invocation.TargetObject?.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == method.Name && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(method.GetParameters().Select(p => p.ParameterType)));
        return implementation?.IsDefined(typeof(QfuFilterContextAttribute), true) == true;
    }
}

public static class QfuFilterContextInterceptorRegistrar
{
    public static void RegisterIfNeeded(IOnServiceRegistredContext context)
    {
        if (context.ImplementationType?.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Any(m => m.IsDefined(typeof(QfuFilterContextAttribute), true)) == true)
        {
            // TryAdd leaves the list unchanged when the interceptor is already present.
            context.Interceptors.TryAdd<QfuFilterContextInterceptor>();
        }
    }
}
