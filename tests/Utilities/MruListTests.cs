/*
 * Checks that MruList puts the newest entry first, keeps at most the count given to its
 * constructor by dropping the oldest entry, and ignores an empty string.
 */
using Teltarex.VsIde.AvrStudio.Utils;
using Xunit;

namespace Tests.Utilities
{
    public class MruListTests
    {
        [Fact]
        public void NewestComesFirstRepeatsMoveUpAndTheOldestFallOff()
        {
            var list = new MruList(3);
            list.AddToList("a.hex");
            list.AddToList("b.hex");
            list.AddToList("c.hex");
            list.AddToList("A.HEX");
            Assert.Equal(new[] { "A.HEX", "c.hex", "b.hex" }, list);

            list.AddToList("d.hex");
            // The empty string leaves the list exactly as it was, with d.hex still first.
            list.AddToList(string.Empty);
            Assert.Equal(new[] { "d.hex", "A.HEX", "c.hex" }, list);
        }
    }
}
