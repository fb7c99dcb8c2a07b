/// <summary>
/// Four values numbered 0 to 3 with no None member, so the default value is SOUND_MUSIC.
/// </summary>
public enum AudioType
{
	SOUND_MUSIC,
	SOUND_FX,
	SOUND_UI,
	SOUND_AMBIENT
}
