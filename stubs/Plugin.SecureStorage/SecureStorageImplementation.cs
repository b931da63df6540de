// Stand-in for Plugin.SecureStorage's implementation: the app only names the type, to keep and register it.
namespace Plugin.SecureStorage
{
    public class SecureStorageImplementation
    {
    }
}
