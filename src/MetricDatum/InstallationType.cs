/*
 * Lists two installation kinds, with a driver or driverless, numbered 0 and 1 in declaration
 * order.
 */
namespace PrivoNia.MetricDatum
{
    public enum InstallationType
    {
        Driver,
        Driverless
    }
}
