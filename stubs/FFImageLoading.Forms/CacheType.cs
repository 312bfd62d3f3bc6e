// Stand-in for FFImageLoading.Cache's CacheType: where a loaded image may be kept.
namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None
    }
}
