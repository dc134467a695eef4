/*
 * Checks that inserting with a set of fixed indices leaves items in those slots and shifts the
 * rest past them.
 */
using System.Collections.Generic;
using RalraRia.Extension;
using Xunit;

namespace ClipperTests
{
    public class ListExtensionTests
    {
        [Fact]
        public void InsertMovesUnlockedItemsPastLockedSlots()
        {
            var list = new List<string> { "a", "b", "c", "d" };
            list.Insert(0, "x", new[] { 1 });
            Assert.Equal(new[] { "x", "b", "a", "c", "d" }, list);

            list = new List<string> { "a", "b", "c", "d" };
            // Slot 0 is fixed, so x goes to 1 and b skips fixed slot 2 to reach 3; index 9 lies
            // past the end.
            list.Insert(0, "x", new[] { 0, 2, 9 });
            Assert.Equal(new[] { "a", "x", "c", "b", "d" }, list);
        }
    }
}
