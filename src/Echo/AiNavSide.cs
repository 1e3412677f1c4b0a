namespace Echo
{
	/// <summary>
	/// The side of an AiNavNode that a path search entered it from.
	/// </summary>
	public enum AiNavSide
	{
		NavLeft,
		NavRight,
		NavBottom
	}
}
