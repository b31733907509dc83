// Stand-in for Uni.Tools (in-house package): stream helpers.
namespace Uni.Tools;

public static class StreamExtensions
{
    public static MemoryStream FromCapacity(this byte[] content)
    {
        var ms = new MemoryStream(content.Length);
        ms.Write(content);
        ms.Position = 0;
        return ms;
    }

    public static MemoryStream FromCapacity(this Stream stream)
    {
        var ms = new MemoryStream();
        stream.CopyTo(ms);
        ms.Position = 0;
        return ms;
    }
}
