namespace Rentalor.Common
{
    /// <summary>
    /// Keeps the average and the largest of the samples pushed, such as processing times in
    /// milliseconds; safe to push and read from different threads.
    /// </summary>
    public class StatisticsRecorder
    {
        private readonly object sync = new object();
        private long count;
        private double sum;
        private double max;

        public double Average
        {
            get
            {
                lock (sync)
                {
                    return count == 0 ? 0 : sum / count;
                }
            }
        }

        public double Max
        {
            get
            {
                lock (sync)
                {
                    return max;
                }
            }
        }

        public void Push(double sample)
        {
            lock (sync)
            {
                count++;
                sum += sample;
                if (count == 1 || sample > max)
                {
                    max = sample;
                }
            }
        }
    }
}
