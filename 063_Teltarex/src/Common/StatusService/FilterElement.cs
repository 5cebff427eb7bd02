/*
 * Holds one filter entry: a range kind with a single value and a minimum and maximum id. Each is
 * stored and read through a setter and getter pair, and nothing checks one value against another.
 */
using ObvaFen.Services;

namespace Teltarex.Common.StatusService
{
    internal class FilterElement
    {
        private RangeType rangeType;
        /// <summary>
        /// The three integers start at zero, so a getter called before its setter returns 0, and
        /// nothing requires min to stay at or below max.
        /// </summary>
        private int single = 0;
        private int minId = 0;
        private int maxId = 0;
        public void SetRangeType(RangeType rtype)
        {
            rangeType = rtype;
        }
        public RangeType GetRangeType()
        {
            return rangeType;
        }

        public void SetSingelValue(int value)
        {
            single = value;
        }
        public int GetSingelValue()
        {
            return single;
        }
        public void SetMinId(int value)
        {
            minId = value;
        }
        public int GetMinId()
        {
            return minId;
        }
        public void SetMaxId(int value)
        {
            maxId = value;
        }
        public int GetMaxId()
        {
            return maxId;
        }
    }
}
