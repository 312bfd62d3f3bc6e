// Stand-in for Xamarin.Essentials.DeviceInfo: what the "phone" says about itself, from this machine unless the host sets it.
using System;
using System.Runtime.InteropServices;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The device's description. Defaults come from the machine the host runs on; the host may set
    /// each one.
    /// </summary>
    public static class DeviceInfo
    {
        public static string Model { get; set; } = RuntimeInformation.OSArchitecture.ToString();

        public static string Manufacturer { get; set; } = OperatingSystem.IsLinux() ? "Linux" : OperatingSystem.IsWindows() ? "Microsoft" : OperatingSystem.IsMacOS() ? "Apple" : "Unknown";

        public static string Name { get; set; } = Environment.MachineName;

        public static string VersionString { get; set; } = Environment.OSVersion.Version.ToString();

        /// <summary>
        /// Xamarin.Forms' runtime platform when the host has set one, else Unknown.
        /// </summary>
        public static DevicePlatform Platform
        {
            get
            {
                if (platform.HasValue)
                    return platform.Value;
                try
                {
                    return DevicePlatform.Create(Xamarin.Forms.Device.RuntimePlatform);
                }
                catch (Exception)
                {
                    return DevicePlatform.Unknown;
                }
            }
            set => platform = value;
        }
        static DevicePlatform? platform;

        public static DeviceIdiom Idiom { get; set; } = DeviceIdiom.Phone;

        /// <summary>
        /// Virtual: the phone here is a program.
        /// </summary>
        public static DeviceType DeviceType { get; set; } = DeviceType.Virtual;
    }

    public enum DeviceType
    {
        Unknown = 0,
        Physical = 1,
        Virtual = 2
    }

    /// <summary>
    /// A platform name, compared case-insensitively.
    /// </summary>
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        public static DevicePlatform Create(string platform) =>
            string.IsNullOrWhiteSpace(platform) ? Unknown : new DevicePlatform(platform);

        public bool Equals(DevicePlatform other) => string.Equals(ToString(), other.ToString(), StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => ToString().ToUpperInvariant().GetHashCode();

        public override string ToString() => name ?? "Unknown";

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    /// <summary>
    /// A device kind name, compared case-insensitively.
    /// </summary>
    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        readonly string name;

        DeviceIdiom(string name)
        {
            this.name = name;
        }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public static DeviceIdiom Unknown { get; } = new DeviceIdiom("Unknown");

        public bool Equals(DeviceIdiom other) => string.Equals(ToString(), other.ToString(), StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);

        public override int GetHashCode() => ToString().ToUpperInvariant().GetHashCode();

        public override string ToString() => name ?? "Unknown";

        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);

        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
    }
}
