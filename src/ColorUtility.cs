namespace meltetix
{
    /// <summary>
    /// Theme colours as hex strings; App.InitializeTheme puts them in the resources.
    /// </summary>
    public static class ColorUtility
    {
        public static string PrimaryColorHex = "#0D47A1";

        public static string SecondaryColorHex = "#BBDEFB";

        public static string PrimaryTextColorHex = "#212121";

        public static string SecondaryTextColorHex = "#757575";

        public static string BackgroundColorHexString = "#FFFFFF";
    }
}
