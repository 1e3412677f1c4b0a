namespace VelvaLia.Util.API
{
    /// <summary>
    /// How an empty pool grows: by one, by its initial size, or not at all.
    /// </summary>
    public enum PoolExpandType
    {
        INCREMENT,
        DOUBLE,
        NONE
    }
}
