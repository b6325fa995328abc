namespace PrivoNia.MetricDatum
{
    /// <summary>
    /// A button and the number of times it was clicked.
    /// </summary>
    public class PUButton
    {
        public string Name { get; set; }

        public string Source { get; set; }

        public string Target { get; set; }

        public int Clicks { get; set; }

        /// <summary>
        /// Adds clicks to this button.
        /// </summary>
        /// <param name="numberOfClicks">The number of clicks to add.</param>
        public void Click(int numberOfClicks)
        {
            Clicks += numberOfClicks;
        }
    }
}
