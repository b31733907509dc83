// Stand-in for Volo.Abp.Autofac and Volo.Abp.Castle.Core (ABP): the service provider factory (over Microsoft.Extensions.DependencyInjection) that runs
// the OnRegistered actions, injects the LazyServiceProvider property and wraps services that got interceptors in Castle DynamicProxy proxies.
using System.Reflection;
using Castle.DynamicProxy;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Autofac;
using Volo.Abp.DependencyInjection;
using Volo.Abp.DynamicProxy;
using Volo.Abp.Modularity;

namespace Volo.Abp.Autofac
{
    public class AbpAutofacModule : AbpModule;

    public class AbpServiceProviderFactory : IServiceProviderFactory<IServiceCollection>
    {
        private static readonly ProxyGenerator ProxyGenerator = new();

        public IServiceCollection CreateBuilder(IServiceCollection services) => services;

        // For every registration with an implementation type: runs the OnRegistered actions; a closed type that got interceptors or has
        // a public settable IAbpLazyServiceProvider property is then built by a factory (interface proxy when resolved by an interface,
        // class proxy of its virtual methods when resolved by its class).
        public IServiceProvider CreateServiceProvider(IServiceCollection services)
        {
            var actions = services.GetRegistrationActionList();
            for (var i = 0; i < services.Count; i++)
            {
                var d = services[i];
                if (d.IsKeyedService || d.ImplementationType is not { } implementation) continue;
                var context = new OnServiceRegistredContext(d.ServiceType, implementation, null);
                foreach (var action in actions) action(context);
                // Open generic registrations run the actions but are never proxied or given the
                // lazy provider here, while ABP with Autofac also intercepts the closed types
                // built from them.
                if (implementation.IsGenericTypeDefinition) continue;
                var interceptors = context.Interceptors.ToArray();
                // Only this one property is filled in, while ABP's Autofac registration injects
                // every public settable property whose type is a registered service.
                var lazyProperty = implementation.GetProperties().FirstOrDefault(p => p.PropertyType == typeof(IAbpLazyServiceProvider) && p.SetMethod?.IsPublic == true);
                if (interceptors.Length == 0 && lazyProperty == null) continue;
                var serviceType = d.ServiceType;
                services[i] = ServiceDescriptor.Describe(serviceType, sp => Create(sp, serviceType, implementation, interceptors, lazyProperty), d.Lifetime);
            }
            return services.BuildServiceProvider();
        }

        private static object Create(IServiceProvider sp, Type serviceType, Type implementation, Type[] interceptorTypes, PropertyInfo? lazyProperty)
        {
            var interceptors = interceptorTypes
                .Select(t => (IInterceptor)new AsyncDeterminationInterceptor(new AbpInterceptorAdapter((IAbpInterceptor)ActivatorUtilities.GetServiceOrCreateInstance(sp, t))))
                .ToArray();
            var isService = sp.GetRequiredService<IServiceProviderIsService>();
            var constructor = implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length)
                .First(c => c.GetParameters().All(p => p.HasDefaultValue || isService.IsService(p.ParameterType)));
            var args = constructor.GetParameters().Select(p => sp.GetService(p.ParameterType) ?? p.DefaultValue).ToArray();
            var classProxy = interceptors.Length > 0 && !serviceType.IsInterface;
            var instance = classProxy ? ProxyGenerator.CreateClassProxy(implementation, args, interceptors) : constructor.Invoke(args);
            lazyProperty?.SetValue(instance, sp.GetRequiredService<IAbpLazyServiceProvider>());
            return interceptors.Length == 0 || classProxy ? instance : ProxyGenerator.CreateInterfaceProxyWithTargetInterface(serviceType, instance, interceptors);
        }
    }

    public class AbpInterceptorAdapter(IAbpInterceptor interceptor) : AsyncInterceptorBase
    {
        protected override Task InterceptAsync(IInvocation invocation, IInvocationProceedInfo proceedInfo, Func<IInvocation, IInvocationProceedInfo, Task> proceed)
            => interceptor.InterceptAsync(new CastleAbpMethodInvocation(invocation, async () => { await proceed(invocation, proceedInfo); return null; }));

        protected override async Task<TResult> InterceptAsync<TResult>(IInvocation invocation, IInvocationProceedInfo proceedInfo, Func<IInvocation, IInvocationProceedInfo, Task<TResult>> proceed)
        {
            var abpInvocation = new CastleAbpMethodInvocation(invocation, async () => await proceed(invocation, proceedInfo));
            await interceptor.InterceptAsync(abpInvocation);
            return abpInvocation.ReturnValue is TResult result ? result : default!;
        }
    }

    public class CastleAbpMethodInvocation(IInvocation invocation, Func<Task<object?>> proceed) : IAbpMethodInvocation
    {
        public object[] Arguments => invocation.Arguments;
        public IReadOnlyDictionary<string, object?> ArgumentsDictionary => Method.GetParameters().Select((p, i) => (p.Name!, (object?)Arguments[i])).ToDictionary();
        public Type[] GenericArguments => invocation.GenericArguments;
        public object TargetObject => invocation.InvocationTarget ?? invocation.MethodInvocationTarget.DeclaringType!;
        public MethodInfo Method => invocation.MethodInvocationTarget ?? invocation.Method;
        public object ReturnValue { get; set; } = default!;
        public async Task ProceedAsync() => ReturnValue = (await proceed())!;
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class AbpAutofacAbpApplicationCreationOptionsExtensions
    {
        // Use: await AbpApplicationFactory.CreateAsync<TModule>(o => o.UseAutofac()) then InitializeAsync().
        public static void UseAutofac(this AbpApplicationCreationOptions options)
            => options.Services.AddSingleton<IServiceProviderFactory<IServiceCollection>>(new AbpServiceProviderFactory());
    }
}
