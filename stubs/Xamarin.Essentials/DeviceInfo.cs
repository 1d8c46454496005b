// Stand-in for Xamarin.Essentials DeviceInfo and DeviceDisplay: an Android phone, 1080 x 1920 px at density 3.
namespace Xamarin.Essentials
{
    /// <summary>
    /// Every value is fixed in this stub; Xamarin.Essentials reads them from the device.
    /// </summary>
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceType DeviceType => DeviceType.Physical;

        public static string Manufacturer => "Google";

        public static string Model => "Pixel";

        public static string VersionString => "11";
    }

    public readonly struct DevicePlatform
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public override string ToString() => name;
    }

    public enum DeviceType
    {
        Physical
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// A fixed display here, unlike Xamarin.Essentials, which reads the screen.
        /// </summary>
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 2340, 2.75);

        public static bool KeepScreenOn { get; set; }
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }
}
