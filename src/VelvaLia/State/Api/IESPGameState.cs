namespace VelvaLia.State.Api
{
    /// <summary>
    /// A state of the game's state machine.
    /// </summary>
    public interface IESPGameState
    {
        bool Active { get; }
        string StateName { get; }
        void Initialize();
        void OnEnter();
        void Update();
        void FixedUpdate();
        void LateUpdate();
        void OnExit();
    }
}
