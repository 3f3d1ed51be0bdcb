/*
 * Unit tests for the judging methods in Checks, each fed plain values at its thresholds, plus one
 * test that runs every real check on the machine running the tests.
 */
using Xunit;

namespace ZenreLor.SpecChecker.Tests
{
    public class ChecksTests
    {
        /// <summary>
        /// One GB as Checks.Gb counts it, 2^30 bytes, so fractions such as Gb * 79 / 10 land just
        /// either side of a rounding point.
        /// </summary>
        private const ulong Gb = 1UL << 30;

        [Fact]
        public void WindowsNeeds64BitBuild10240AndNamesBuild22000Windows11()
        {
            // A null product stands for a machine with no CurrentVersion key, so build is never
            // parsed.
            CheckResult notWindows = Checks.WindowsVersion(null, null, true, "Unix 6.1.0");
            Assert.Equal(Status.Fail, notWindows.Status);
            Assert.Equal("Unix 6.1.0", notWindows.Found);
            Assert.NotEqual("", notWindows.Advice);
            Assert.Equal(Status.Pass, Checks.WindowsVersion("Windows 10 Pro", "10240", true, "").Status);
            Assert.Equal(Status.Fail, Checks.WindowsVersion("Windows 10 Pro", "10239", true, "").Status);
            Assert.Equal(Status.Fail, Checks.WindowsVersion("Windows 10 Pro", "19045", false, "").Status);
            // Build 21999 keeps the Windows 10 name, and 22000 is the first build renamed to
            // Windows 11.
            Assert.StartsWith("Windows 10 Pro", Checks.WindowsVersion("Windows 10 Pro", "21999", true, "").Found);
            Assert.StartsWith("Windows 11 Pro", Checks.WindowsVersion("Windows 10 Pro", "22000", true, "").Found);
        }

        [Fact]
        public void ProcessorWarnsWithOneLogicalProcessor()
        {
            Assert.Equal(Status.Pass, Checks.Processor("Some CPU", 2).Status);
            CheckResult one = Checks.Processor(null, 1);
            Assert.Equal(Status.Warn, one.Status);
            Assert.NotEqual("", one.Advice);
        }

        [Fact]
        public void MemoryIsJudgedInWholeGbRoundedToTheNearest()
        {
            // 7.9, 7.4, 3.6 and 3.4 GB round to 8, 7, 4 and 3, giving Pass, Warn, Warn and Fail.
            CheckResult almost8 = Checks.Memory(Gb * 79 / 10);
            Assert.Equal(Status.Pass, almost8.Status);
            Assert.Equal("8 GB", almost8.Found);
            Assert.Equal(Status.Warn, Checks.Memory(Gb * 74 / 10).Status);
            Assert.Equal(Status.Warn, Checks.Memory(Gb * 36 / 10).Status);
            Assert.Equal(Status.Fail, Checks.Memory(Gb * 34 / 10).Status);
        }

        [Fact]
        public void DiskSpacePassesAt40GbAndWarnsFrom20Gb()
        {
            // These are exact multiples of a GB, so no rounding is involved: 40 passes, 39 and 20
            // warn, and 19 fails.
            Assert.Equal(Status.Pass, Checks.DiskSpace("C:\\", (long)(Gb * 40)).Status);
            Assert.Equal(Status.Warn, Checks.DiskSpace("C:\\", (long)(Gb * 39)).Status);
            Assert.Equal(Status.Warn, Checks.DiskSpace("C:\\", (long)(Gb * 20)).Status);
            Assert.Equal(Status.Fail, Checks.DiskSpace("C:\\", (long)(Gb * 19)).Status);
        }

        [Fact]
        public void ResolutionNeedsBothSidesAtEachLevel()
        {
            Assert.Equal(Status.Pass, Checks.Resolution(1280, 768).Status);
            Assert.Equal(Status.Warn, Checks.Resolution(1279, 768).Status);
            Assert.Equal(Status.Warn, Checks.Resolution(1280, 767).Status);
            Assert.Equal(Status.Warn, Checks.Resolution(1024, 600).Status);
            Assert.Equal(Status.Fail, Checks.Resolution(1023, 600).Status);
            Assert.Equal(Status.Fail, Checks.Resolution(1024, 599).Status);
        }

        [Fact]
        public void RunFinishesEveryCheckOnThisMachine()
        {
            // This only needs each check to return a titled, graded result with some reading. A
            // reading that throws still meets it, since Run then returns a Warn with its own text.
            for (int i = 0; i < Checks.Titles.Length; i++)
            {
                CheckResult r = Checks.Run(i);
                Assert.Equal(Checks.Titles[i], r.Title);
                Assert.NotEqual(Status.Checking, r.Status);
                Assert.NotEqual("", r.Found);
            }
        }
    }
}
