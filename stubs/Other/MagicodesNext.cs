// Stand-in for the Magicodes.Next packages (Application, Core, Excel over MiniExcel, MicrosoftAccess as a ZIP of JSON tables).
using System.Collections;
using System.IO.Compression;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using Magicodes.Next.Core;
using Magicodes.Next.Core.Models;
using Magicodes.Next.Excel;
using Magicodes.Next.MicrosoftAccess;
using Microsoft.Extensions.DependencyInjection;
using MiniExcelLibs;
using Volo.Abp.Content;
using Volo.Abp.Modularity;

namespace Magicodes.Next
{
    public class MagicodesNextApplicationModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddTransient<IExcelImporter, ExcelImporter>();
            context.Services.AddTransient<IMsAccessImporter, MsAccessImporter>();
            context.Services.AddTransient<IMsAccessExporter, MsAccessExporter>();
        }
    }
}

namespace Magicodes.Next.Application.Shared
{
    public enum DownloadTokenType
    {
        Export,
        Import
    }

    public interface IHasToken
    {
        string Token { get; set; }
    }

    public interface IHasDownloadTokenType
    {
        DownloadTokenType TokenType { get; set; }
    }

    public class DownloadTokenResultDto
    {
        public string Token { get; set; }
    }
}

namespace Magicodes.Next.Core
{
    public enum TemplateErrorLevel
    {
        Warning,
        Error
    }
}

namespace Magicodes.Next.Core.Models
{
    public class ImportResult<T>
    {
        public IList<T> Data { get; set; } = new List<T>();
    }

    public class TemplateError
    {
        public TemplateErrorLevel ErrorLevel { get; set; }
        public string Message { get; set; }
        public List<string> ColumnNames { get; set; } = new();
    }

    public class TableImportResult
    {
        public List<TemplateError> TemplateErrors { get; } = new();
        public bool HasError => TemplateErrors.Count > 0;
    }

    public class TableImportResult<TTable> : TableImportResult
    {
        public Dictionary<int, TTable> Data { get; } = new();
    }

    public class SheetImportResult<T> : IEnumerable<KeyValuePair<string, TableImportResult>>
    {
        public Dictionary<string, TableImportResult> Tables { get; } = new();

        public TableImportResult<TTable> Underlying<TTable>() =>
            Tables.TryGetValue(typeof(TTable).Name, out var table)
                ? (TableImportResult<TTable>)table
                : throw new InvalidOperationException($"{typeof(T).Name} has no table {typeof(TTable).Name}.");

        public IEnumerator<KeyValuePair<string, TableImportResult>> GetEnumerator() => Tables.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Magicodes.Next.Excel
{
    public interface IExcelImporter
    {
        Task<ImportResult<T>> Import<T>(Stream stream) where T : class, new();
    }

    public class ExcelImporter : IExcelImporter
    {
        public Task<ImportResult<T>> Import<T>(Stream stream) where T : class, new() =>
            Task.FromResult(new ImportResult<T> { Data = stream.Query<T>().ToList() });
    }
}

namespace Magicodes.Next.MicrosoftAccess
{
    // The "Access file" is a ZIP archive holding one JSON array per table, entry "<table DTO type name>.json".
    // The import type T lists the tables: each public property's type (or its element type, for arrays and lists) is a table DTO.
    internal static class MsAccessFormat
    {
        public static readonly JsonSerializerOptions Options = new() { Converters = { new JsonStringEnumConverter() } };

        public static string EntryName(Type table) => table.Name + ".json";
    }

    public interface IMsAccessImporter
    {
        Task<SheetImportResult<T>> ImportTablesAsync<T>(Stream stream) where T : class;
    }

    public class MsAccessImporter : IMsAccessImporter
    {
        public async Task<SheetImportResult<T>> ImportTablesAsync<T>(Stream stream) where T : class
        {
            var result = new SheetImportResult<T>();
            ZipArchive? archive = null;
            string? fileError = null;
            try
            {
                var copy = new MemoryStream();
                await stream.CopyToAsync(copy);
                copy.Position = 0;
                archive = new ZipArchive(copy, ZipArchiveMode.Read);
            }
            catch (InvalidDataException e)
            {
                fileError = "The file is not a table archive: " + e.Message;
            }

            using (archive)
            {
                foreach (var property in typeof(T).GetProperties())
                {
                    var tableType = property.PropertyType.IsArray ? property.PropertyType.GetElementType()!
                        : property.PropertyType.IsGenericType ? property.PropertyType.GetGenericArguments()[0] : property.PropertyType;
                    var table = (TableImportResult)Activator.CreateInstance(typeof(TableImportResult<>).MakeGenericType(tableType))!;
                    result.Tables[tableType.Name] = table;
                    var entry = archive?.Entries.FirstOrDefault(e => string.Equals(e.FullName, MsAccessFormat.EntryName(tableType), StringComparison.OrdinalIgnoreCase));
                    if (entry == null)
                    {
                        Error(table, fileError ?? $"The table {tableType.Name} is missing");
                        continue;
                    }

                    try
                    {
                        using var entryStream = entry.Open();
                        using var document = await JsonDocument.ParseAsync(entryStream);
                        ReadRows(tableType, document.RootElement, table, (IDictionary)table.GetType().GetProperty("Data")!.GetValue(table)!);
                    }
                    catch (JsonException e)
                    {
                        Error(table, $"The table {tableType.Name} is not a JSON array of rows: {e.Message}");
                    }
                }
            }

            return result;
        }

        private static void ReadRows(Type tableType, JsonElement rows, TableImportResult table, IDictionary data)
        {
            if (rows.ValueKind != JsonValueKind.Array)
            {
                throw new JsonException("the entry holds no array");
            }

            var columns = tableType.GetProperties().Where(p => p.SetMethod?.IsPublic == true).ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);
            var index = 0;
            foreach (var row in rows.EnumerateArray())
            {
                var rowIndex = index++;
                if (row.ValueKind != JsonValueKind.Object)
                {
                    Error(table, $"Row {rowIndex} of table {tableType.Name} is not an object");
                    continue;
                }

                var item = Activator.CreateInstance(tableType)!;
                var ok = true;
                foreach (var cell in row.EnumerateObject())
                {
                    if (!columns.TryGetValue(cell.Name, out var column))
                    {
                        continue;
                    }

                    try
                    {
                        var value = cell.Value.Deserialize(column.PropertyType, MsAccessFormat.Options);
                        if (value == null && column.PropertyType.IsValueType && Nullable.GetUnderlyingType(column.PropertyType) == null)
                        {
                            throw new JsonException("null");
                        }

                        column.SetValue(item, value);
                    }
                    catch (Exception e) when (e is JsonException or FormatException or InvalidOperationException or NotSupportedException)
                    {
                        ok = false;
                        Error(table, $"Row {rowIndex} of table {tableType.Name}: the value {cell.Value.GetRawText()} does not fit column {column.Name} ({column.PropertyType.Name})", column.Name);
                    }
                }

                if (ok)
                {
                    data[rowIndex] = item;
                }
            }
        }

        private static void Error(TableImportResult table, string message, params string[] columns) =>
            table.TemplateErrors.Add(new TemplateError { ErrorLevel = TemplateErrorLevel.Error, Message = message, ColumnNames = columns.ToList() });
    }

    public interface IMsAccessExporter
    {
        MsAccessExportBuilder AppendAsync<T>(IEnumerable<T> rows) where T : class;
        MsAccessExportBuilder AppendAsync<T>() where T : class;
    }

    public class MsAccessExporter : IMsAccessExporter
    {
        public MsAccessExportBuilder AppendAsync<T>(IEnumerable<T> rows) where T : class => new MsAccessExportBuilder().AppendAsync(rows);
        public MsAccessExportBuilder AppendAsync<T>() where T : class => new MsAccessExportBuilder().AppendAsync<T>();
    }

    public class MsAccessExportBuilder
    {
        private readonly Dictionary<Type, List<object>> _tables = new();

        public MsAccessExportBuilder AppendAsync<T>(IEnumerable<T> rows) where T : class
        {
            AppendAsync<T>();
            _tables[typeof(T)].AddRange(rows);
            return this;
        }

        public MsAccessExportBuilder AppendAsync<T>() where T : class
        {
            _tables.TryAdd(typeof(T), new List<object>());
            return this;
        }

        public async Task<IRemoteStreamContent> ExportAppendDataAsync(string fileName)
        {
            var stream = new MemoryStream();
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
            {
                foreach (var (type, rows) in _tables)
                {
                    await using var entry = archive.CreateEntry(MsAccessFormat.EntryName(type)).Open();
                    var array = Array.CreateInstance(type, rows.Count);
                    ((ICollection)rows).CopyTo(array, 0);
                    await JsonSerializer.SerializeAsync(entry, array, array.GetType(), MsAccessFormat.Options);
                }
            }

            stream.Position = 0;
            return new RemoteStreamContent(stream, fileName, "application/zip");
        }
    }
}
