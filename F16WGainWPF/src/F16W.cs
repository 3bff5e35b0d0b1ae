/*
 * Holds the number of lines, 16, that the per-line arrays and loops here are sized to.
 */
namespace F16WGainWPF
{
    public static class F16W
    {
        public const int LINES = 16;
    }
}
