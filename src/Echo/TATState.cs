namespace Echo
{
    /// <summary>
    /// States of the boss targeting mode (TATFireManager) and its UI (TATUIManager).
    /// </summary>
    public enum TATState
    {
        DISABLED,
        READY,
        BLEND_IN,
        INTERACT,
        BLEND_BETWEEN,
        BLEND_OUT,
        DEAD
    }
}
