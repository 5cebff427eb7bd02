/*
 * Offers AddReadRequest taking an address and size, and a parameterless Read; neither method has
 * any statements.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    class SmartMemoryReader
    {

        public SmartMemoryReader()
        {
        }

        public void AddReadRequest(uint address, uint size)
        {
        }

        public void Read()
        {
        }
    }
}
