// Stand-in for Volo.Abp.EventBus (ABP): in-process distributed event bus; handlers are found through OnRegistered and run each in a new scope.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Modularity;
using Volo.Abp.Reflection;

namespace Volo.Abp.EventBus
{
    public interface IEventHandler;

    public class AbpEventBusModule : AbpModule
    {
        public override void PreConfigureServices(ServiceConfigurationContext context)
        {
            var handlers = new List<Type>();
            context.Services.OnRegistered(c =>
            {
                if (!c.ImplementationType.IsGenericTypeDefinition && ReflectionHelper.IsAssignableToGenericType(c.ImplementationType, typeof(IDistributedEventHandler<>)))
                    handlers.AddIfNotContains(c.ImplementationType);
            });
            Configure<AbpDistributedEventBusOptions>(o => o.Handlers.AddIfNotContains(handlers));
        }
    }
}

namespace Volo.Abp.EventBus.Distributed
{
    public interface IDistributedEventHandler<in TEvent> : IEventHandler
    {
        Task HandleEventAsync(TEvent eventData);
    }

    public interface IDistributedEventBus
    {
        Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true) where TEvent : class;
        Task PublishAsync(Type eventType, object eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true);
    }

    public class AbpDistributedEventBusOptions { public List<Type> Handlers { get; } = new(); }

    [ExposeServices(typeof(IDistributedEventBus))]
    public class LocalDistributedEventBus(IServiceScopeFactory scopeFactory, IOptions<AbpDistributedEventBusOptions> options) : IDistributedEventBus, ISingletonDependency
    {
        public Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true) where TEvent : class
            => PublishAsync(typeof(TEvent), eventData, onUnitOfWorkComplete, useOutbox);

        // Awaits every handler whose event type the event is assignable to; a handler's exception reaches the publisher.
        public async Task PublishAsync(Type eventType, object eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true)
        {
            // onUnitOfWorkComplete and useOutbox are ignored and every handler runs at once,
            // whereas ABP, inside an active unit of work, publishes only after that unit of work
            // completes.
            foreach (var handlerType in options.Value.Handlers)
            foreach (var i in handlerType.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDistributedEventHandler<>) && i.GenericTypeArguments[0].IsAssignableFrom(eventType)))
            {
                using var scope = scopeFactory.CreateScope();
                await (Task)i.GetMethod("HandleEventAsync")!.Invoke(scope.ServiceProvider.GetRequiredService(handlerType), [eventData])!;
            }
        }
    }
}
