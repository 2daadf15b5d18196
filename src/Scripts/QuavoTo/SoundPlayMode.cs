namespace QuavoTo
{
	/// <summary>
	/// How a new sound effect is played against the ones playing: Add plays it along with them.
	/// </summary>
	public enum SoundPlayMode
	{
		Add,
	}
}
