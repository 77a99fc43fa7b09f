/*
 * Checks trailer download, conversion, playback and a failed download through the helper. The
 * constructor points the player path at the stubs/vlc program and the trailer folder inside the
 * library. It then writes a local trailer.mov and adds its file URI to Alien's trailers, so each
 * test starts with one URI entry. Player runs are checked through vlc-stub.log in the temp folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using MetaVideoEditorEvolved.UI.Entity;
using Xunit;

namespace MetaVideoEditorEvolved.Tests
{
    public class TrailerTests : IDisposable
    {
        private readonly Library library = new Library();
        private readonly VideoMediaElement element;
        private readonly TrailerMediaItem trailer;
        private readonly string log = Path.Combine(Path.GetTempPath(), "vlc-stub.log");

        public TrailerTests()
        {
            // The path is resolved relative to the test output folder.
            mveEngine.Config.Instance.VlcPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/vlc"));
            mveEngine.Config.Instance.TrailerPath = Path.Combine(library.Root, "Trailers");
            File.WriteAllText(Path.Combine(library.Root, "trailer.mov"), "trailer");
            trailer = new TrailerMediaItem { FilePath = new Uri(Path.Combine(library.Root, "trailer.mov")).AbsoluteUri };
            var item = library.Find("Alien").MveItem;
            item.TrailerFiles.Add(trailer.FilePath);
            // The engine's id string parses back into the Guid that the element needs.
            element = new VideoMediaElement { Id = new Guid(item.Id), Title = item.Title };
        }

        private string[] Trailers()
        {
            return library.Find("Alien").MveItem.TrailerFiles.ToArray();
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times at 100 ms, about ten seconds, then asserts once more, so a
            // condition that never holds fails rather than hangs.
            for (var i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        [Fact]
        public void DownloadTrailerStoresTheFileAndPointsTheItemAtIt()
        {
            var path = library.Helper.DownloadTrailer(trailer, element);

            Assert.Equal(Path.Combine(mveEngine.Config.Instance.TrailerPath, "trailer.mov"), path);
            Assert.Equal("trailer", File.ReadAllText(path));
            // The file URI entry is expected to be replaced by the local path.
            Assert.Equal(new[] { path }, Trailers());
        }

        [Theory]
        [InlineData(VideoType.Mpg, ".mpg")]
        [InlineData(VideoType.Ts, ".ts")]
        public void DownloadAndConvertTrailerConvertsWithThePlayer(VideoType format, string extension)
        {
            var path = library.Helper.DownloadAndConvertTrailer(trailer, element, format);

            Assert.Equal(Path.Combine(mveEngine.Config.Instance.TrailerPath, "trailer" + extension), path);
            Assert.Equal(new[] { path }, Trailers());
            // The log is never cleared, but each library root is unique, so a line naming this
            // path cannot come from an earlier run.
            WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("to " + path));
            Assert.Equal("trailer", File.ReadAllText(path));
        }

        [Fact]
        public void PlayTrailerStartsThePlayerWithTheFile()
        {
            var path = Path.Combine(library.Root, "trailer.mov");
            library.Helper.PlayTrailer(path);

            WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("played " + path));
        }

        [Fact]
        public void AFailedDownloadThrowsAndLeavesTheTrailers()
        {
            var missing = new TrailerMediaItem { FilePath = new Uri(Path.Combine(library.Root, "missing.mov")).AbsoluteUri };
            library.Find("Alien").MveItem.TrailerFiles.Add(missing.FilePath);

            Assert.ThrowsAny<Exception>(() => library.Helper.DownloadTrailer(missing, element));
            // A failed download is expected to leave both URI entries as they were, in their
            // order.
            Assert.Equal(new[] { trailer.FilePath, missing.FilePath }, Trailers());
        }

        public void Dispose()
        {
            library.Dispose();
        }
    }
}
