namespace VelvaLia.Util.API
{
    /// <summary>
    /// Marks the component of a prefab that describes it.
    /// </summary>
    public interface IESPBlueprint
    {
    }
}
