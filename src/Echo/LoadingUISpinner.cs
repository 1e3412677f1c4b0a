using VelvaLia;

namespace Echo
{
	/// <summary>
	/// A modal spinner ("LoadingDialog") that stays up until the state machine enters the state
	/// named in ShowUntilState.
	/// </summary>
	public class LoadingUISpinner : UIDialogBase
	{
		public string ShowUntilState { get; set; }

		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);
			EchoSignalManager.Instance.SubscribeToSignal<string>("EnterState", OnEnterState);
		}

		public override void OnClose()
		{
			base.OnClose();
			EchoSignalManager.Instance.UnsubscribeToSignal<string>("EnterState", OnEnterState);
		}

		private void OnEnterState(string state)
		{
			if (state == ShowUntilState)
			{
				OnClose();
			}
		}
	}
}
