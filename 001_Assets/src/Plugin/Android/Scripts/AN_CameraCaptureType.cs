/// <summary>
/// Lists two camera capture types, thumbnail and full-size photo, with values 0 and 1.
/// </summary>
public enum AN_CameraCaptureType
{
    Thumbnail = 0,
    FullSizePhoto = 1
}
