namespace Echo
{
	/// <summary>
	/// The in-game HUD the hub hands out while a run is shown.
	/// </summary>
	public interface IHud
	{
	}
}
