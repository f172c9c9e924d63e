using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The patch step from the start, against the game-server stand-in's patch service as the Player's --server
    // points it (Program.UsePatchService): the service info, the file list, the zip's download and extraction into
    // AssetBundleLoader.DataPath (this run's temp folder), then the login at the address the service info gave.
    public class PatchTests : IDisposable
    {
        // The patch's "large download" question: Continue.
        const string Download = "wait 10\nclick Button1\nwait 5\n";
        static readonly string Bundle = AssetBundleLoader.DataPath + "TestBundle.unity3d";

        readonly GameServer.Server _server;

        public PatchTests()
        {
            _server = StartTests.StartServer();
            if (Directory.Exists(AssetBundleLoader.DataPath))
                Directory.Delete(AssetBundleLoader.DataPath, true);
        }

        public void Dispose()
        {
            StartTests.FreshStart();
            _server.Stop();
            BuildSetting.UseAssetBundle = false;
            WWW.Hosts.Clear();
        }

        [Fact]
        public void FirstStartDownloadsTheListedFileAndLogsIn()
        {
            Player.Program.UsePatchService(_server.PatchAddress);
            var screen = StartTests.Play("LoginScene", Download + StartTests.ToMainScene);

            Assert.True(File.Exists(Bundle));
            Assert.Equal(new[] { _server.Address }, G.ServerEndPoint.GameServiceAddrs);
            Assert.Contains("scene MainScene", screen);
        }

        [Fact]
        public void SecondStartDownloadsNothing()
        {
            Player.Program.UsePatchService(_server.PatchAddress);
            StartTests.Play("LoginScene", Download);
            var extracted = File.GetLastWriteTimeUtc(Bundle);

            var screen = StartTests.Play("LoginScene", "wait 15\n");

            Assert.DoesNotContain("UiMessageBox", screen);
            Assert.Equal(extracted, File.GetLastWriteTimeUtc(Bundle));
        }

        [Fact]
        public void UnansweredPatchServiceShowsTheUpdateFailMessage()
        {
            _server.Stop();
            Player.Program.UsePatchService(_server.PatchAddress);
            var screen = StartTests.Play("LoginScene", "wait 10\n");

            Assert.Contains("UiMessageBox/CaptionLabel: 업데이트 실패", screen);
            Assert.Contains("UiMessageBox/MessageLabel: 네트워크 오류가 발생했습니다.", screen);
        }
    }
}
