namespace QuavoTo
{
	/// <summary>
	/// エピソード種別ID（episode_type）
	/// </summary>
	public enum EpisodeTypeEnum
	{
		WEEKLY_DRAMA = 4,
		DAILY_DRAMA = 6,
	}
}
