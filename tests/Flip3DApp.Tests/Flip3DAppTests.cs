/*
 * Runs the compiled Flip3DApp in a child dotnet process with the library in stubs/ preloaded, and
 * checks what it prints. Environment variables passed by Run set the reported Windows version and
 * the composition and Flip 3D settings. Run requires a zero exit code, so each test fails if the
 * app exits with an error.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Flip3DApp.Tests
{
    // Runs the built Flip3DApp as a child process on the Windows host stand-in (stubs/).
    public class Flip3DAppTests
    {
        private static string Run(string windowsVersion, string composition = null, string flip3D = null)
        {
            string dir = AppContext.BaseDirectory;
            // Climbs parent directories from the test output folder until stubs/libDwmApi.so
            // appears; at the filesystem root GetDirectoryName returns null, which throws with a
            // build hint.
            while (!File.Exists(Path.Combine(dir, "stubs", "libDwmApi.so")))
                dir = Path.GetDirectoryName(dir) ?? throw new FileNotFoundException("stubs/libDwmApi.so: run make -C stubs");
            string stubs = Path.Combine(dir, "stubs");

            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Flip3DApp.dll"))
            {
                RedirectStandardOutput = true,
            };
            start.Environment["LD_LIBRARY_PATH"] = stubs;
            // LD_PRELOAD loads this library into the child before others, so its symbols take
            // precedence.
            start.Environment["LD_PRELOAD"] = Path.Combine(stubs, "libDwmApi.so");
            start.Environment["WINDOWS_VERSION"] = windowsVersion;
            start.Environment["DWM_COMPOSITION"] = composition;
            start.Environment["DWM_FLIP3D"] = flip3D;

            using var process = Process.Start(start);
            // Reading all output before WaitForExit keeps a full pipe from stalling the child
            // while the parent waits.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output;
        }

        [Fact]
        public void StartsFlip3DOnVistaWithComposition()
        {
            Assert.Equal("Flip 3D started\n", Run("6.1.7601"));
        }

        [Fact]
        public void ShowsWarningWhenFlip3DFails()
        {
            // Only the prefix is checked because the failure detail after the colon is not fixed.
            Assert.StartsWith("Flip3D App\nCould not invoke Flip 3D: ", Run("6.1.7601", flip3D: "0"));
        }

        [Fact]
        public void DoesNothingWithCompositionOff()
        {
            // Composition "0" must produce no output at all.
            Assert.Equal("", Run("6.1.7601", "0"));
        }

        [Fact]
        public void ShowsInformationBoxBeforeVista()
        {
            string output = Run("5.1.2600");
            Assert.StartsWith("Flip3D App\nThis application is to be used in Windows Vista ", output);
        }
    }
}
