// [build] The launcher: the hot-update assembly at the storage path is loaded when its CRC matches; else the app comes from the package.
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Checksum;
using UnityEngine;
using WelviVio;
using Xunit;

namespace Tests.HotUpdate
{
    /// <summary>The app type a hot-update assembly carries (the launcher takes the first type named Application).</summary>
    public class Application : MonoBehaviour { }
}

namespace Tests
{
    public class LauncherTests
    {
        /// <summary>Puts an assembly and its manifest (version above the package's, CRC) where the launcher looks.</summary>
        static string PlaceAssembly(byte[] bytes, long crc)
        {
            var assets = Path.Combine(Application.persistentDataPath, "external", "Game", "Assets");
            Directory.CreateDirectory(Path.Combine(assets, "AssemblyFolder"));
            var file = Path.Combine(assets, "AssemblyFolder", "AssemblyFile");
            File.WriteAllBytes(file, bytes);
            File.WriteAllText(Path.Combine(assets, "AssetDatabase.manifest"), "version=2\n" + crc.ToString("X") + "\n");
            return file;
        }

        static long Crc(byte[] bytes) { var c = new Crc32(); c.Update(bytes); return c.Value; }

        [Fact]
        public void WithoutAnAssemblyTheLauncherStartsTheAppFromThePackage()
        {
            var launcher = TestBoot.FreshBoot();
            Engine.Run(0.5f);
            Assert.Null(launcher.GetComponent<GameLancher>());
            Assert.NotNull(launcher.GetComponent<BaaBaaPlane.App.Application>());
            Assert.Equal("Assembly file not exist", launcher.GetComponent<AssemblyLoader>().AssemblyError);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "external", "Game", "GameLancherLog.txt")));
        }

        [Fact]
        public void HotUpdateAssemblyWithMatchingCrcIsLoadedInsteadOfThePackage()
        {
            TestBoot.FreshData();
            var bytes = File.ReadAllBytes(typeof(LauncherTests).Assembly.Location);
            PlaceAssembly(bytes, Crc(bytes));
            var launcher = TestBoot.Boot();
            Engine.Run(0.5f);
            Assert.Null(launcher.GetComponent<GameLancher>());
            var app = launcher.GetComponents<MonoBehaviour>().Single(c => c.GetType().FullName == "Tests.HotUpdate.Application");
            Assert.NotSame(typeof(HotUpdate.Application).Assembly, app.GetType().Assembly);
        }

        [Fact]
        public void ABadAssemblyIsNotLoadedAndTheAppComesFromThePackage()
        {
            // A wrong CRC: the file is deleted.
            TestBoot.FreshData();
            var bytes = File.ReadAllBytes(typeof(LauncherTests).Assembly.Location);
            var file = PlaceAssembly(bytes, Crc(bytes) ^ 1);
            var launcher = TestBoot.Boot();
            Engine.Run(0.5f);
            Assert.False(File.Exists(file));
            Assert.Equal("Assembly file not exist", launcher.GetComponent<AssemblyLoader>().AssemblyError);
            Assert.NotNull(launcher.GetComponent<BaaBaaPlane.App.Application>());

            // A matching CRC but no Application type in it.
            TestBoot.FreshData();
            bytes = File.ReadAllBytes(typeof(Crc32).Assembly.Location);
            PlaceAssembly(bytes, Crc(bytes));
            launcher = TestBoot.Boot();
            Engine.Run(0.5f);
            Assert.Equal(" can not find start game script... ", launcher.GetComponent<AssemblyLoader>().AssemblyError);
            Assert.NotNull(launcher.GetComponent<BaaBaaPlane.App.Application>());
        }
    }
}
