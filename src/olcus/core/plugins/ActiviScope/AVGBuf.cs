namespace bridenex.olcus.core.plugins.ActiviScope
{
    /// <summary>
    /// A buffer for calculating an average
    /// </summary>
    public class AVGBuf
    {
        private int[] data = null;
        /// <summary>
        /// Number of entries / current index
        /// </summary>
        private int idx = 0;

        /// <summary>
        /// Creates a new buffer
        /// </summary>
        /// <param name="num"></param>
        public AVGBuf(int num)
        {
            data = new int[num];
        }

        /// <summary>
        /// Adds a value to the buffer
        /// </summary>
        /// <param name="dat"></param>
        public void add(int dat)
        {
            // The index wraps with modulo, so once the buffer is full the oldest slot is
            // overwritten, as in a ring buffer.
            data[idx % data.Length] = dat;
            idx++;
        }

        /// <summary>
        /// Calculates the average
        /// </summary>
        /// <returns></returns>
        public double getAverage()
        {
            // An empty buffer returns 0 rather than dividing by zero.
            if (idx == 0)
                return 0;

            int num = idx;
            if (num > data.Length)
                num = data.Length;

            int am = 0;

            // All slots are summed; slots not yet written are still 0, so they add nothing while
            // num counts only the filled ones.
            for (int i = 0; i < data.Length; i++)
            {
                am += data[i];
            }

            // The sum is divided as a double, so the fraction is kept: 1+2 over 2 gives 1.5.
            return (double)am / num;


        }


    }
}
