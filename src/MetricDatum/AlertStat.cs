namespace PrivoNia.MetricDatum
{
    /// <summary>
    /// Alert notification status.
    /// </summary>
    public enum AlertStat
    {
        ShowAlways,
        ShowNever,
        ShowWhilePrinting
    }
}
