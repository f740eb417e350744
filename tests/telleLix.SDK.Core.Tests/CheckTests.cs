/*
 * Checks input validation and batching without any station. Each rejected case goes to both
 * GetData and Send, and both must give the same code. The other tests call Server's static helpers
 * TryMaxGroup and Offset directly on hand-built tags.
 */
using System.Collections.Generic;
using System.Linq;
using telleLix.SDK.Core.Entity;
using telleLix.SDK.Core.Enum;
using Xunit;

namespace telleLix.SDK.Core.Tests
{
    /// <summary>
    /// The checks that Send and GetData make before any socket is used, and the batch helpers.
    /// </summary>
    public class CheckTests
    {
        /// <summary>
        /// Builds bare tags with only an ID set, so no field or LED data affects the check being
        /// tested.
        /// </summary>
        private static List<TagEntity> Tags(params string[] ids) => ids.Select(x => new TagEntity { TagID = x }).ToList();

        /// <summary>
        /// There is one case per rejection code. The 501 tags exceed the count limit. The leading
        /// space in the second duplicate case shows that IDs are trimmed before they are compared.
        /// Token 65536 is one past four hex digits, and IDs 000000 and 010000 lie 65536 apart.
        /// </summary>
        public static IEnumerable<object[]> Rejected => new List<object[]>
        {
            new object[] { "12345", "01", Tags("000001"), Result.InvalidShopCode },
            new object[] { "0001", "1", Tags("000001"), Result.InvalidStationID },
            new object[] { "0001", "01", Tags(), Result.EmptyData },
            new object[] { "0001", "01", Enumerable.Range(1, 501).Select(x => new TagEntity { TagID = x.ToString("X6") }).ToList(), Result.InvalidCount },
            new object[] { "0001", "01", Tags("00000G"), Result.InvalidTagID },
            new object[] { "0001", "01", Tags("000002", "000001", "000002"), Result.DuplicateTagID },
            new object[] { "0001", "01", Tags(" 000002", "000001", "000002"), Result.DuplicateTagID },
            new object[] { "0001", "01", new List<TagEntity> { new TagEntity { TagID = "000001", Token = 65536 } }, Result.InvalidServiceCode },
            new object[] { "0001", "01", new List<TagEntity> { new TagEntity { TagID = "000001", Times = 36001 } }, Result.InvalidFlashCount },
            new object[] { "0001", "01", Tags("010000", "000000"), Result.InvalidOffset },
        };

        [Theory]
        [MemberData(nameof(Rejected))]
        public void SendAndGetDataRejectBeforeSending(string shop, string station, List<TagEntity> tags, Result expected)
        {
            // GetData returns the code as the first item of its tuple, while Send returns the code
            // alone.
            Assert.Equal(expected, Server.Instance.GetData(shop, station, tags).Item1);
            Assert.Equal(expected, Server.Instance.Send(shop, station, tags));
        }

        [Fact]
        public void IdSpanOf65535IsAccepted()
        {
            // An empty shop code passes here, and a span of exactly 65535, from 000000 to 00FFFF,
            // is allowed. Characters 7 to 16 of the frame hold the lowest ID followed by the span
            // in four hex digits.
            var (result, frame) = Server.Instance.GetData("", "01", Tags("00FFFF", "000000"));

            Assert.Equal(Result.OK, result);
            Assert.StartsWith("@", frame);
            Assert.Equal("000000FFFF", frame.Substring(7, 10));
            // IDs are sorted as they are sent, trimmed.
            Assert.Equal("0000010001", Server.Instance.GetData("", "01", Tags(" 000002", "000001")).Item2.Substring(7, 10));
        }

        [Fact]
        public void TryMaxGroupTakesTheSmallestTagsUpToTheLimits()
        {
            // Each big tag carries over 200000 characters, so the third one that would start past
            // 280000 is left out; the limit is checked before each add.
            var big = Enumerable.Range(1, 3).Select(x => new TagEntity { TagID = x.ToString("X6"), DataList = Enumerable.Repeat(0, 400).Select(_ => (DataEntity)new TextEntity("16") { Data = new string('v', 125) }).ToList() }).ToList();
            var small = new TagEntity { TagID = "000009" };
            var tags = new List<TagEntity> { big[0], big[1], small, big[2] };
            tags.ForEach(x => x.Prepare());

            var group = Server.TryMaxGroup(tags);

            Assert.Equal(3, group.Count);
            Assert.Same(small, group[0]);
            // Bare tags are limited by count alone: of 460 tags offered, 451 are taken.
            Assert.Equal(451, Server.TryMaxGroup(Enumerable.Range(1, 460).Select(x => new TagEntity { TagID = x.ToString("X6") }).ToList()).Count);
        }

        [Fact]
        public void OffsetTellsASpanPast65535()
        {
            // 000000 and 010000 are 65536 apart, so they are past the limit. The two arguments may
            // come in either order, as 00FFFF followed by 000000 shows.
            Assert.True(Server.Offset("000000", "010000"));
            Assert.False(Server.Offset("00FFFF", "000000"));
        }
    }
}
