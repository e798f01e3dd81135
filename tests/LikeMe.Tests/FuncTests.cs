/*
 * Unit tests for the text helpers: counting lines, pulling wall post ids out of VK links,
 * Short.Enc returning plain text unchanged, and the fallback camera image of GetPhoto.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace LikeMe.Tests
{
    public class FuncTests
    {
        [Fact]
        public void GetCountStringsCountsNonBlankLines()
        {
            Assert.Equal(2, Func.GetCountStrings("a\r\n\r\nb"));
            // A line holding only a space is counted, so only empty lines are skipped: a, space, b
            // gives 3, and null gives 0.
            Assert.Equal(3, Func.GetCountStrings("a\n \nb\n\n"));
            Assert.Equal(0, Func.GetCountStrings(null));
        }

        [Fact]
        public void GetPostIDsTakesEveryWallId()
        {
            // Ids keep their minus sign and come back in the order the links appear.
            Assert.Equal(new[] { "-12_345", "5_6", "-1_2" }, Func.GetPostIDs("https://vk.com/wall-12_345 https://vk.com/wall5_6 https://vk.com/wall-1_2").Cast<string>());
        }

        [Fact]
        public void EncKeepsText()
        {
            Assert.Equal("photo фото", Short.Enc("photo фото"));
        }

        [Fact]
        public void GetPhotoFallsBackToCamera()
        {
            // For this image link the result is sys_img/camera_<size>.png, and with no size given
            // the size is 50.
            string big = Func.GetPhoto("https://vk.com/images/missing.jpg", "100");

            Assert.Equal("camera_100.png", Path.GetFileName(big));
            Assert.Equal("sys_img", Path.GetFileName(Path.GetDirectoryName(big)));
            Assert.Equal("camera_50.png", Path.GetFileName(Func.GetPhoto("https://vk.com/images/missing.jpg")));
        }
    }
}
