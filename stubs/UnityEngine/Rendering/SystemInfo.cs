// Stand-in for Unity's SystemInfo: fixed plain answers about the device; there is no graphics device.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in";
        public static string deviceName => "Stand-in";
        public static string deviceUniqueIdentifier => "00000000000000000000000000000000";
        public static string graphicsDeviceName => "Null Device";
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static int systemMemorySize => 4096;

        public static bool SupportsRenderTextureFormat(RenderTextureFormat format)
        {
            return true;
        }
    }
}
