namespace VelvaLia.Util.API
{
    /// <summary>
    /// Pool life cycle of an object held by TALDEVANPoolableManager: created once, got each time it is handed out,
    /// started when it is handed out again, and repooled when it is returned.
    /// </summary>
    public interface IPoolable
    {
        int GetInitialPoolSize();
        PoolExpandType GetPoolExpandType();
        void OnPoolCreate();
        void OnPoolGet();
        void OnPoolStart();
        void OnRepool();
    }
}
