// Stand-in for the five hardware components that DeviceId 6 moved out of its core package into
// packages that are not served here (DeviceId.Windows.Wmi, DeviceId.Linux and the like). It reads
// Linux sources only; a value that the machine lacks stays missing, as DeviceId's own components leave it.
using DeviceId.CommandExecutors;
using DeviceId.Components;

namespace DeviceId
{
    public static class LinuxHardwareComponentExtensions
    {
        /// <summary>
        /// Adds the identifying lines of /proc/cpuinfo, leaving out those that change between reads.
        /// </summary>
        public static DeviceIdBuilder AddProcessorId(this DeviceIdBuilder builder) =>
            builder.AddComponent("ProcessorId", new CommandComponent("grep -viE '^(cpu MHz|bogomips)' /proc/cpuinfo", CommandExecutor.Bash));

        /// <summary>
        /// Adds the motherboard serial number.
        /// </summary>
        public static DeviceIdBuilder AddMotherboardSerialNumber(this DeviceIdBuilder builder) =>
            builder.AddComponent("MotherboardSerialNumber", new FileContentsDeviceIdComponent("/sys/class/dmi/id/board_serial", false));

        /// <summary>
        /// Adds the serial number of the disk that holds the root file system.
        /// </summary>
        public static DeviceIdBuilder AddSystemDriveSerialNumber(this DeviceIdBuilder builder) =>
            builder.AddComponent("SystemDriveSerialNumber", new CommandComponent("lsblk -nso SERIAL \"$(findmnt -nvo SOURCE /)\" | grep -m1 '\\S'", CommandExecutor.Bash));

        /// <summary>
        /// Adds the ID that the OS was given when it was installed.
        /// </summary>
        public static DeviceIdBuilder AddOSInstallationID(this DeviceIdBuilder builder) =>
            builder.AddComponent("OSInstallationID", new FileContentsDeviceIdComponent(new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" }, false));

        /// <summary>
        /// Adds the system UUID.
        /// </summary>
        public static DeviceIdBuilder AddSystemUUID(this DeviceIdBuilder builder) =>
            builder.AddComponent("SystemUUID", new FileContentsDeviceIdComponent("/sys/class/dmi/id/product_uuid", false));
    }
}
