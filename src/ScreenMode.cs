/// <summary>
/// Written in hex; Windowed is 0, the default, and FullScreen is 1.
/// </summary>
public enum ScreenMode
{
    Windowed = 0x00,
    FullScreen = 0x01
}
