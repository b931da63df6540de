// Stand-in for the DeviceOrientation plugin: the orientation the last configuration gave (portrait at start), changes sent through MessagingCenter.
using DeviceOrientation.Forms.Plugin.Abstractions;
using Xamarin.Forms;

[assembly: Dependency(typeof(DeviceOrientation.Forms.Plugin.Droid.DeviceOrientationImplementation))]

namespace DeviceOrientation.Forms.Plugin.Abstractions
{
    public enum DeviceOrientations
    {
        Undefined,
        Landscape,
        Portrait
    }

    public interface IDeviceOrientation
    {
        DeviceOrientations GetOrientation();
    }

    public class DeviceOrientationChangeMessage
    {
        public static string MessageId = "DeviceOrientationChangeMessage";

        public DeviceOrientations Orientation { get; set; }
    }
}

namespace DeviceOrientation.Forms.Plugin.Droid
{
    public class DeviceOrientationImplementation : IDeviceOrientation
    {
        static DeviceOrientations current = DeviceOrientations.Portrait;

        /// <summary>
        /// The real plugin reads the display's rotation here; this stub returns only what the last
        /// NotifyOrientationChange stored, Portrait before any call.
        /// </summary>
        public DeviceOrientations GetOrientation()
        {
            return current;
        }

        public static void NotifyOrientationChange(global::Android.Content.Res.Configuration newConfig)
        {
            current = newConfig.Orientation == global::Android.Content.Res.Orientation.Landscape ? DeviceOrientations.Landscape
                : newConfig.Orientation == global::Android.Content.Res.Orientation.Portrait ? DeviceOrientations.Portrait
                : DeviceOrientations.Undefined;
            MessagingCenter.Send(new DeviceOrientationChangeMessage { Orientation = current }, DeviceOrientationChangeMessage.MessageId);
        }
    }
}
