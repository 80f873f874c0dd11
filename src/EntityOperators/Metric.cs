/*
 * Lists length kinds; only Min exists.
 */
namespace EntityOperators
{
    public static class Metric
    {
        public enum LengthType
        {
            Min
        }
    }
}
