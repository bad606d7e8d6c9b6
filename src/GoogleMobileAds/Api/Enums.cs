namespace GoogleMobileAds.Api
{
    // Contains native ad ad loader enums.
    public enum NativeAdType
    {
        CustomTemplate,
    }

    /// <summary>
    /// Backed by int: Top is 0 and Center is 6.
    /// </summary>
    public enum AdPosition : int
    {
        Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center
    }

    // Specifies a user's gender.
    public enum Gender
    {
        Unknown,
        Male,
        Female
    };
}
