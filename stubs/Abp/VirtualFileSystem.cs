// Stand-in for Volo.Abp.VirtualFileSystem (ABP): embedded files of module assemblies, found by path ("/Folder/file.ext" matches a resource named "<namespace>.Folder.file.ext").
using System.Reflection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.FileProviders.Embedded;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.VirtualFileSystem
{
    public interface IVirtualFileProvider : IFileProvider;

    public record EmbeddedFileSet(Assembly Assembly, string? BaseNamespace);

    public class VirtualFileSetList : List<EmbeddedFileSet>
    {
        /// <summary>
        /// baseFolder is ignored, whereas ABP serves only the files under that folder and maps them
        /// to the root path.
        /// </summary>
        public void AddEmbedded<TModule>(string? baseNamespace = null, string? baseFolder = null) => Add(new(typeof(TModule).Assembly, baseNamespace));
    }

    public class AbpVirtualFileSystemOptions { public VirtualFileSetList FileSets { get; } = new(); }

    [ExposeServices(typeof(IVirtualFileProvider))]
    public class VirtualFileProvider(IOptions<AbpVirtualFileSystemOptions> options) : IVirtualFileProvider, ISingletonDependency
    {
        public IFileInfo GetFileInfo(string subpath)
        {
            var path = subpath.TrimStart('/').Replace('/', '.');
            foreach (var set in Enumerable.Reverse(options.Value.FileSets))
            {
                var name = set.Assembly.GetManifestResourceNames().FirstOrDefault(n =>
                    set.BaseNamespace != null ? n == set.BaseNamespace + "." + path : n == path || n.EndsWith("." + path));
                if (name != null) return new EmbeddedResourceFileInfo(set.Assembly, name, Path.GetFileName(subpath), DateTimeOffset.UtcNow);
            }
            return new NotFoundFileInfo(subpath);
        }

        /// <summary>
        /// Directory listings always come back as not found here, unlike ABP, which lists the
        /// embedded folders and files.
        /// </summary>
        public IDirectoryContents GetDirectoryContents(string subpath) => NotFoundDirectoryContents.Singleton;

        public IChangeToken Watch(string filter) => NullChangeToken.Singleton;
    }

    public class AbpVirtualFileSystemModule : AbpModule;
}

namespace Microsoft.Extensions.FileProviders
{
    public static class AbpFileInfoExtensions
    {
        public static async Task<byte[]> ReadBytesAsync(this IFileInfo fileInfo)
        {
            await using var stream = fileInfo.CreateReadStream();
            return await stream.GetAllBytesAsync();
        }
    }
}
