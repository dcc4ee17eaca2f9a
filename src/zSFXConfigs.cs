/// <summary>
/// Named UI sound ids (rows of EXP_FARM_VOICE in data/sound), for zUIMan.UISound.
/// </summary>
public static class zSFXConfigs
{
    public static class SFX
    {
        public const int UI_Back = 3005;
        public const int UI_BubbleReject = 3008;
        public const int UI_HostReaper = 3011;
    }
}
