public static class FloatExtensions
{
    /// <summary>
    /// Maps value linearly from the range fromMin..fromMax onto toMin..toMax, unclamped.
    /// </summary>
    public static float Map(this float value, float fromMin, float fromMax, float toMin, float toMax)
    {
        return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
    }
}
