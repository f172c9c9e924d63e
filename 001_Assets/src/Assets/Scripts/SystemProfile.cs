// How much the device can show: a low profile skips the loading screens' images.
public enum SystemProfile
{
    Normal,
    LowProfile,
}
