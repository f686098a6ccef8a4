using System.Diagnostics;
using Xunit;

namespace AlienLights.Tests
{
    public class DelayTests
    {
        [Fact]
        public void WaitsTheGivenSeconds()
        {
            Stopwatch watch = Stopwatch.StartNew();
            Assert.Equal("", TestHelpers.Run("Delay.exe", "2"));
            // 1900 leaves 100 ms of slack under the two seconds asked; 10000 only catches a hang.
            Assert.InRange(watch.ElapsedMilliseconds, 1900, 10000);
        }

        [Fact]
        public void PrintsUsageAndErrorLines()
        {
            Assert.Equal("Delay ####", TestHelpers.Run("Delay.exe", "").Trim());
            Assert.Equal("Parameter incorrect. It must be a number (seconds to delay).", TestHelpers.Run("Delay.exe", "abc").Trim());
        }
    }
}
