// The shared parts' jobs: settings kept across processes, the wallpaper request, file types.
using System;
using System.Linq;
using System.Reflection;
using MediaWall.Helper;
using Shared.BaseClass;
using Xunit;

namespace SharedTests
{
    public class SharedPartsTests
    {
        [Fact]
        public void AppSettingsValuesAreReadBackByAFreshProcess()
        {
            // A nickname holding braces must come back unchanged.
            AppSettings.UserNickName = "Anna {1}";
            // 3L << 32 is 12884901888, above the int range, and 12884901888 / 1024³ = 12, which
            // matches the "12.00 GB" expected below.
            AppSettings.PictureSendSize = 3L << 32;
            AppSettings.PicturesWallViaMobileData = false;

            // A fresh load of the stand-in and the settings class has none of this process's state.
            var fresh = new FreshProcess();
            Type settings = fresh.Of(typeof(AppSettings));
            // Reads each static property through reflection on the freshly loaded type, since it
            // is a different Type object from AppSettings in this load.
            Func<string, object> read = name => settings.GetProperty(name, BindingFlags.Public | BindingFlags.Static).GetValue(null);

            Assert.Equal("Anna {1}", read("UserNickName"));
            Assert.Equal(3L << 32, read("PictureSendSize"));
            Assert.Equal(false, read("PicturesWallViaMobileData"));
            Assert.Equal("12.00 GB", read("TotalPictureSize"));
            // The fresh load must hold its own Windows assembly, so the values read above cannot
            // come from this process's static state.
            Assert.NotSame(typeof(Windows.Storage.ApplicationData).Assembly, fresh.Assemblies.Single(a => a.GetName().Name == "Windows"));
            fresh.Unload();
        }

        [Fact]
        public void WallpaperRequestAsksForTheFirstPageThenSkipsThePagesSeen()
        {
            // Page 1 asks with first=1 and no skip; page 3 with a limit of 30 skips (3 - 1) × 30 =
            // 60 items, with first=0.
            Assert.Equal("adult=False&first=1&limit=30", UrlHelper.GetLatestWallpaperContent(1, 30, false).ToString());
            Assert.Equal("adult=True&first=0&skip=60&limit=30", UrlHelper.GetLatestWallpaperContent(3, 30, true).ToString());
            // A whitespace-only category falls back to the plain wallpaper path.
            Assert.Equal(UrlHelper.UrlRoot + "wallpaper", UrlHelper.GetLatestWallpaperUrl(" "));
            Assert.Equal(UrlHelper.UrlRoot + "category/42/wallpaper", UrlHelper.GetLatestWallpaperUrl("42"));
        }

        /// <summary>
        /// The cases cover a bare extension, a dotted upper-case one, a full file name, and the
        /// empty string, which falls back to File.
        /// </summary>
        [Theory]
        [InlineData("png", FileTypeEnum.Photo)]
        [InlineData(".JPG", FileTypeEnum.Photo)]
        [InlineData("song.mp3", FileTypeEnum.Music)]
        [InlineData(".mov", FileTypeEnum.Video)]
        [InlineData("report.docx", FileTypeEnum.File)]
        [InlineData("", FileTypeEnum.File)]
        public void FileTypeFollowsTheExtension(string name, FileTypeEnum expected)
        {
            Assert.Equal(expected, FileInfoHelper.GetFileType(name));
        }
    }
}
