/*
 * Runs the module as a line-driven process. StartAsync builds and seeds the application.
 * HandleAsync turns one request line into either a distributed event publish or a reflective call
 * on a service interface, and returns JSON or a single "error: ..." line. Arguments arrive as a
 * JSON array and are bound to an overload by trying each candidate's parameter types in turn.
 * Stream contents travel as file paths in both directions.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Content;
using Volo.Abp.Data;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.ExceptionHandling;

namespace IxbeRio.AirportManagement;

/// <summary>
/// Starts the application and answers requests of the form "IXxxAppService.Method [args]" or
/// "event EventName {...}", one a line.
/// </summary>
public static class AirportManagementHost
{
    /// <summary>
    /// Web defaults give camelCase, case-insensitive property names. Enums travel as their names
    /// and stream contents as file paths.
    /// </summary>
    public static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter(), new RemoteStreamContentPathConverter() }
    };

    public static async Task<IAbpApplicationWithInternalServiceProvider> StartAsync()
    {
        var application = await AbpApplicationFactory.CreateAsync<AirportManagementHostModule>(options => options.UseAutofac());
        await application.InitializeAsync();
        // Seeding runs only after initialization, because the seeder comes from the initialized
        // provider.
        await application.ServiceProvider.GetRequiredService<IDataSeeder>().SeedAsync();
        return application;
    }

    public static async Task<string> HandleAsync(IServiceProvider serviceProvider, string line)
    {
        try
        {
            var (target, rest) = Split(line);
            if (target == "event")
            {
                // For "event Foo {"x":1}" this second split yields ("Foo", "{"x":1}"). Events must
                // be non-interface types, and publishing returns "null" because it has no result.
                var (eventName, eventJson) = Split(rest);
                var eventType = FindType(eventName, false);
                var eventData = JsonSerializer.Deserialize(eventJson, eventType, JsonOptions)!;
                await serviceProvider.GetRequiredService<IDistributedEventBus>().PublishAsync(eventType, eventData);
                return "null";
            }

            // The last dot separates interface from method: "IFooAppService.GetAsync" gives type
            // IFooAppService and method GetAsync.
            var dot = target.LastIndexOf('.');
            var serviceType = FindType(target[..dot], true);
            var args = rest.IsNullOrWhiteSpace() ? [] : JsonSerializer.Deserialize<JsonElement[]>(rest, JsonOptions)!;
            // Each request gets its own scope, so scoped services are never shared between lines.
            using var scope = serviceProvider.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService(serviceType);
            // Candidates need at least as many parameters as there are arguments; missing ones are
            // filled in later. Candidates with fewer string parameters are tried first, so a
            // quoted GUID binds to a Guid overload before a string one.
            foreach (var method in serviceType.GetMethods()
                         .Where(x => x.Name == target[(dot + 1)..] && x.GetParameters().Length >= args.Length)
                         .OrderBy(x => x.GetParameters().Count(p => p.ParameterType == typeof(string))))
            {
                if (TryConvert(method.GetParameters(), args, out var values))
                {
                    return await InvokeAsync(method, service, values);
                }
            }

            // Reached when no candidate accepted the arguments, including when no method has that
            // name.
            return $"error: no method {target} takes {rest}";
        }
        catch (Exception ex)
        {
            // Synchronous throws from Invoke arrive wrapped in TargetInvocationException and are
            // unwrapped here. Faults of the awaited task surface directly.
            return FormatError(ex is TargetInvocationException { InnerException: not null } ? ex.InnerException : ex);
        }
    }

    private static async Task<string> InvokeAsync(MethodInfo method, object service, object?[] values)
    {
        var task = (Task)method.Invoke(service, values)!;
        await task;
        // The Result property is read only when the task's runtime type is generic; otherwise the
        // reply is "null".
        var result = task.GetType().IsGenericType ? task.GetType().GetProperty("Result")!.GetValue(task) : null;
        if (result is IRemoteStreamContent content)
        {
            // A stream result is written to a file named after its FileName, relative to the
            // working directory, and only that name is returned.
            await using var file = File.Create(content.FileName!);
            await content.GetStream().CopyToAsync(file);
            return JsonSerializer.Serialize(new { content.FileName }, JsonOptions);
        }

        return JsonSerializer.Serialize(result, JsonOptions);
    }

    private static bool TryConvert(ParameterInfo[] parameters, JsonElement[] args, out object?[] values)
    {
        values = new object?[parameters.Length];
        try
        {
            for (var i = 0; i < parameters.Length; i++)
            {
                // A missing trailing argument takes the parameter's default value if it has one,
                // otherwise default(T) for value types and null for the rest.
                values[i] = i < args.Length
                    ? args[i].Deserialize(parameters[i].ParameterType, JsonOptions)
                    : parameters[i].HasDefaultValue
                        ? parameters[i].DefaultValue
                        : parameters[i].ParameterType.IsValueType ? Activator.CreateInstance(parameters[i].ParameterType) : null;
            }

            return true;
        }
        catch (Exception ex) when (ex is JsonException or NotSupportedException or InvalidOperationException or FormatException)
        {
            // These failures mean the overload does not fit, so HandleAsync moves on to the next
            // candidate. Any other exception propagates.
            return false;
        }
    }

    private static string FormatError(Exception ex)
    {
        var error = $"error: {ex.GetType().Name}: {ex.Message}";
        // Coded exceptions append their code and any Data entries, giving for example "error:
        // BusinessException: msg (code X, data {...})".
        if (ex is IHasErrorCode { Code: not null } hasCode)
        {
            error += $" (code {hasCode.Code}";
            if (ex.Data.Count > 0)
            {
                error += ", data " + JsonSerializer.Serialize(ex.Data.Keys.Cast<object>().ToDictionary(k => k.ToString()!, k => ex.Data[k]), JsonOptions);
            }

            error += ")";
        }

        // Line breaks become spaces so each reply stays on one line.
        return error.ReplaceLineEndings(" ");
    }

    private static (string, string) Split(string text)
    {
        text = text.Trim();
        // Splits at the first space and trims the remainder. Text without a space yields an empty
        // remainder.
        var space = text.IndexOf(' ');
        return space < 0 ? (text, "") : (text[..space], text[(space + 1)..].Trim());
    }

    private static Type FindType(string name, bool isInterface)
    {
        // Only assemblies whose full name starts with one of the two prefixes are searched, and
        // the first exported type with the simple name wins. An unknown name throws
        // ArgumentException, which HandleAsync reports as an error line.
        return AppDomain.CurrentDomain.GetAssemblies()
            .Where(x => x.FullName!.StartsWith("IxbeRio") || x.FullName.StartsWith("Stubs"))
            .SelectMany(x => x.GetExportedTypes())
            .FirstOrDefault(x => x.Name == name && x.IsInterface == isInterface)
            ?? throw new ArgumentException("Unknown " + (isInterface ? "service " : "event ") + name);
    }

    /// <summary>
    /// A stream content is given as the path of a file.
    /// </summary>
    private class RemoteStreamContentPathConverter : JsonConverter<IRemoteStreamContent>
    {
        public override IRemoteStreamContent Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // The JSON string is a path. The file is opened for reading and its name is kept as
            // FileName.
            var path = reader.GetString()!;
            return new RemoteStreamContent(File.OpenRead(path), Path.GetFileName(path));
        }

        public override void Write(Utf8JsonWriter writer, IRemoteStreamContent value, JsonSerializerOptions options)
        {
            // Writes only the file name, never the stream's content.
            writer.WriteStringValue(value.FileName);
        }
    }
}
