/*
 * Reads five hardware and system values for this PC and grades each one as Pass, Warn or Fail. Run
 * takes a check index, reads the registry, environment, drive or screen, and passes the raw values
 * to the matching judging method. Those methods only compare numbers and strings. Each of them
 * builds its result through Make, which takes the title from Titles at the same index. An
 * exception while reading or judging becomes a Warn result and is not thrown on.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;

namespace ZenreLor.SpecChecker
{
    /// <summary>
    /// The spec checks. Run reads this PC; the methods after it judge those readings as plain
    /// values, so each rule can be tested without the PC it describes.
    /// </summary>
    internal static class Checks
    {
        /// <summary>
        /// Order matters: position i is the title Make gives index i. Run's switch uses the same
        /// indexes, and its default case serves index 4.
        /// </summary>
        public static readonly string[] Titles =
            { "Windows version", "Processor", "Memory (RAM)", "Free disk space", "Screen resolution" };

        private const string CurrentVersion = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        public static CheckResult Run(int index)
        {
            try
            {
                switch (index)
                {
                    case 0:
                        // A missing CurrentVersion key gives null for both product and build, and
                        // WindowsVersion then reports the OSVersion string instead.
                        return WindowsVersion(Read(CurrentVersion, "ProductName"), Read(CurrentVersion, "CurrentBuild"),
                            Environment.Is64BitOperatingSystem, Environment.OSVersion.ToString());
                    case 1:
                        return Processor(Read(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "ProcessorNameString"),
                            Environment.ProcessorCount);
                    case 2:
                        return Memory(new ComputerInfo().TotalPhysicalMemory);
                    case 3:
                        // Free space is measured on the root of the drive that holds the common
                        // application data folder, such as C:\.
                        string root = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                        return DiskSpace(root, new DriveInfo(root).AvailableFreeSpace);
                    default:
                        Size screen = Screen.PrimaryScreen.Bounds.Size;
                        return Resolution(screen.Width, screen.Height);
                }
            }
            catch (Exception)
            {
                // One reading that fails must not stop the program or the checks after it.
                return Make(index, "Couldn't be checked on this PC.", false, true, "");
            }
        }

        public static string GetPcModel()
        {
            const string bios = @"HARDWARE\DESCRIPTION\System\BIOS";
            // A missing part becomes empty and Trim drops the spare space, so if both parts are
            // missing the result is an empty string.
            return ((Read(bios, "SystemManufacturer") ?? "") + " " + (Read(bios, "SystemProductName") ?? "")).Trim();
        }

        /// <summary>product is null where the CurrentVersion key is absent, that is, not on Windows.</summary>
        internal static CheckResult WindowsVersion(string product, string build, bool is64, string osVersion)
        {
            const string advice = "This software needs 64-bit Windows 10 or Windows 11.";
            if (product == null)
                return Make(0, osVersion, false, false, advice);
            // A build that isn't a whole number throws here, and Run's catch turns that into a
            // Warn.
            int number = int.Parse(build);
            // Windows 11 still says "Windows 10" in ProductName, so the build decides the name.
            if (number >= 22000)
                product = product.Replace("Windows 10", "Windows 11");
            string found = product + ", " + (is64 ? "64-bit" : "32-bit") + " (build " + number + ")";
            // Both conditions must hold to pass, and there is no Warn level. For example, "Windows
            // 10 Pro", build 22631, 64-bit gives "Windows 11 Pro, 64-bit (build 22631)" and
            // passes, while build 10239 or a 32-bit system fails.
            return Make(0, found, is64 && number >= 10240, false, advice);
        }

        internal static CheckResult Processor(string name, int count)
        {
            string found = (name == null ? "" : name.Trim() + ", ") + count + " logical processor" + (count == 1 ? "" : "s");
            // warn is always true, so this check never fails: one logical processor gives a
            // Warning, and two or more pass.
            return Make(1, found, count >= 2, true, "With a single processor the software may run slowly.");
        }

        internal static CheckResult Memory(ulong bytes)
        {
            // The value is rounded to the nearest whole GB before comparing: 7.9 GB becomes 8 and
            // passes, 7.4 becomes 7 and warns, 3.4 becomes 3 and fails.
            int gb = Gb(bytes);
            return Make(2, gb + " GB", gb >= 8, gb >= 4,
                "The software needs at least 4 GB of memory, and 8 GB or more is recommended.");
        }

        internal static CheckResult DiskSpace(string root, long freeBytes)
        {
            int gb = Gb(freeBytes);
            return Make(3, gb + " GB free on " + root, gb >= 40, gb >= 20,
                "Free up space on " + root + ": the software needs at least 20 GB free, and 40 GB or more is recommended.");
        }

        internal static CheckResult Resolution(int width, int height)
        {
            // Each level needs both sides: 1279 x 768 only warns, and 1023 x 600 fails.
            return Make(4, width + " x " + height, width >= 1280 && height >= 768, width >= 1024 && height >= 600,
                "The software needs a screen of at least 1024 x 600, and 1280 x 768 or more is recommended.");
        }

        private static string Read(string key, string name)
        {
            // Returns null when the key or value is missing, and also when the value isn't a
            // string.
            return Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + key, name, null) as string;
        }

        /// <summary>
        /// Divides by 2^30, so a GB here is 1,073,741,824 bytes.
        /// </summary>
        private static int Gb(double bytes) { return (int)Math.Round(bytes / (1024.0 * 1024 * 1024)); }

        /// <summary>Pass when pass holds, else Warn when warn holds, else Fail; advice is kept only when not passed.</summary>
        private static CheckResult Make(int index, string found, bool pass, bool warn, string advice)
        {
            CheckResult r = new CheckResult(Titles[index]);
            r.Status = pass ? Status.Pass : (warn ? Status.Warn : Status.Fail);
            r.Found = found;
            r.Advice = pass ? "" : advice;
            return r;
        }
    }
}
