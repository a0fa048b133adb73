namespace Refugees.Common.Types
{
    //serializable range of int
    public struct Range
    {
        /// <summary>
        /// Expects "min,max", the form ToString writes. A part that fails to parse becomes 0. A
        /// string without a comma throws IndexOutOfRangeException.
        /// </summary>
        public static Range Parse(string str)
        {
            Range range = new Range();
            var ss = str.Split(new char[] { ',' });
            int.TryParse(ss[0], out range.min);
            int.TryParse(ss[1], out range.max);
            return range;
        }

        public Range(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        public int min;
        public int max;

        public override string ToString()
        {
            return string.Format("{0},{1}", min, max);
        }
    }

    //range of float
    public struct RangeF
    {
        public RangeF(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        public float min;
        public float max;
    }
}
