namespace Echo
{
	/// <summary>
	/// The input manager in use: the touch one on phones, the keyboard one elsewhere.
	/// </summary>
	public interface IESPInput
	{
	}
}
