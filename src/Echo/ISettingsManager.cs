namespace Echo
{
	/// <summary>
	/// The settings service the hub hands out.
	/// </summary>
	public interface ISettingsManager
	{
	}
}
