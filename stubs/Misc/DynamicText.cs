// Stand-in for the accessibility font-size plugin (DynamicText, not rebuilt): the system text size step comes from
// the FONT_SCALE setting (default 3).
public static class DynamicText
{
    public static int getDynamicFontSize()
    {
        return Stubs.Settings.GetInt("FONT_SCALE", 3);
    }
}
