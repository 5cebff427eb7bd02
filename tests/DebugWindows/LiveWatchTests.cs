/*
 * Tests how live watch turns raw bytes into display text. Show builds a watch whose size is the
 * byte count and formats little-endian bytes. A suffix after ';' in the expression picks the mode:
 * d for signed decimal, x for hex, c for a character, and without one the value shows in decimal.
 * Bytes of the wrong size give null and leave a message for GetLastError. The last test launches a
 * target and builds a watch from a symbol's own type and size.
 */
using DalmeRio.LiveWatch;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Tests.Debugging;
using Tests.TargetService;
using Xunit;

namespace Tests.DebugWindows
{
    [Collection("ATServiceProvider")]
    public class LiveWatchTests : IClassFixture<BackendFixture>
    {
        private readonly BackendFixture backend;

        public LiveWatchTests(BackendFixture backend)
        {
            this.backend = backend;
        }

        private static string Show(string expression, TypeClass type, params byte[] bytes)
        {
            var watch = new TraceDataInfo(expression, type, "0x100", "", true, null, "Write", true, bytes.Length, null);
            // The last argument true takes the bytes as little-endian; with false they are
            // reversed first.
            return ValueWatch.GetValue(bytes, watch, false, true);
        }

        [Fact]
        public void AWatchShowsItsValueInTheModeItsExpressionAsksFor()
        {
            // 0x2C + 0x01 × 256 = 300.
            Assert.Equal("300", Show("count", TypeClass.Int, 0x2C, 0x01));
            // FE FF is 0xFFFE, which is -2 as a signed 16-bit value.
            Assert.Equal("-2", Show("count;d", TypeClass.Int, 0xFE, 0xFF));
            // 300 shows as "0x12c": lowercase, with no padding.
            Assert.Equal("0x12c", Show("count;x", TypeClass.Int, 0x2C, 0x01));
            Assert.Equal("A", Show("letter;c", TypeClass.Char, 0x41));
            Assert.Equal("65", Show("letter", TypeClass.Char, 0x41));
            // The bytes make 0x3FC00000, the IEEE single-precision value 1.5.
            Assert.Equal("1.5", Show("ratio", TypeClass.Float, 0x00, 0x00, 0xC0, 0x3F));

            // A big-endian target's bytes are turned round first.
            var watch = new TraceDataInfo("count", TypeClass.Int, "0x100", "", true, null, "Write", true, 2, null);
            // 01 2C reversed is 2C 01, so the result is again 300.
            Assert.Equal("300", ValueWatch.GetValue(new byte[] { 0x01, 0x2C }, watch, false, false));
        }

        [Fact]
        public void AnEightByteWatchBeyondTheIntRangeShowsInHex()
        {
            // With 0x01 at byte index 4 the value is 2^32, which shows as 0x100000000.
            Assert.Equal("0x100000000", Show("total;x", TypeClass.Int, 0x00, 0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00));
        }

        [Fact]
        public void BytesOfAnotherSizeAreRefused()
        {
            var watch = new TraceDataInfo("count", TypeClass.Int, "0x100", "", true, null, "Write", true, 4, null);
            // The watch has size 4 but only two bytes arrive, so the result is null.
            Assert.Null(ValueWatch.GetValue(new byte[] { 1, 2 }, watch, false, true));
            Assert.Equal("Input bytes do not match size", ValueWatch.GetLastError());
        }

        [Fact]
        public void AWatchIsAddedForASymbolWithItsType()
        {
            using (var host = new DebugHost(backend))
            {
                DebugTarget target = host.Launch("line 0x0040 main.c 5 main", "symbol counter 0x0100 42");
                // As the window adds a watch: the expression computed in the first frame with no status, then its
                // symbol's type and size make the watch.
                ExpressionInfo info;
                ValueInfo value;
                SymbolInfo symbol;
                IStatus status;
                // Computes "counter" in language "C" in the first frame of the current stack, as
                // the window does.
                Assert.True(target.ExpressionsProxy.Compute(target.GetCurrentStacks()[0].ID, "C", "counter", out info, out value, out symbol, out status));
                Assert.Null(status);
                // The symbol's type class and size make the watch, so the byte count given to
                // GetValue has to equal symbol.Size.
                var watch = new TraceDataInfo("counter", (TypeClass)symbol.TypeClass, symbol.Name, "", true, null, "Write", true, symbol.Size, null);
                // Four little-endian bytes of 42 give "42", which also proves symbol.Size is 4,
                // since any other size would return null.
                Assert.Equal("42", ValueWatch.GetValue(new byte[] { 42, 0, 0, 0 }, watch, false, true));
            }
        }
    }
}
