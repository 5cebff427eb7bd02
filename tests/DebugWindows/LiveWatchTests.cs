using DalmeRio.LiveWatch;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Xunit;

namespace Tests.DebugWindows
{
    public class LiveWatchTests
    {
        private static string Show(string expression, TypeClass type, params byte[] bytes)
        {
            var watch = new TraceDataInfo(expression, type, "0x100", "", true, null, "Write", true, bytes.Length, null);
            return ValueWatch.GetValue(bytes, watch, false, true);
        }

        [Fact]
        public void AWatchShowsItsValueInTheModeItsExpressionAsksFor()
        {
            Assert.Equal("300", Show("count", TypeClass.Int, 0x2C, 0x01));
            Assert.Equal("-2", Show("count;d", TypeClass.Int, 0xFE, 0xFF));
            Assert.Equal("0x12c", Show("count;x", TypeClass.Int, 0x2C, 0x01));
            Assert.Equal("A", Show("letter;c", TypeClass.Char, 0x41));
            Assert.Equal("65", Show("letter", TypeClass.Char, 0x41));
            Assert.Equal("1.5", Show("ratio", TypeClass.Float, 0x00, 0x00, 0xC0, 0x3F));

            // A big-endian target's bytes are turned round first.
            var watch = new TraceDataInfo("count", TypeClass.Int, "0x100", "", true, null, "Write", true, 2, null);
            Assert.Equal("300", ValueWatch.GetValue(new byte[] { 0x01, 0x2C }, watch, false, false));
        }

        [Fact]
        public void BytesOfAnotherSizeAreRefused()
        {
            var watch = new TraceDataInfo("count", TypeClass.Int, "0x100", "", true, null, "Write", true, 4, null);
            Assert.Null(ValueWatch.GetValue(new byte[] { 1, 2 }, watch, false, true));
            Assert.Equal("Input bytes do not match size", ValueWatch.GetLastError());
        }
    }
}
