/*
 * Registers the game's named input signals in one SKSignalManager. Begin and end carry an int,
 * garage and directional moves carry a float, and the shoot, special and suicide signals carry no
 * payload. Instance creates the manager on first access and returns that same object afterwards.
 * The string constants are the names each signal is registered under.
 */
using SKSignals;

namespace Echo
	{
	public class EchoInputSignalManager : SKSignalManager
		{
		public const string kInputBegan   					= "InputBegan";
		public const string kInputEnded   					= "InputEnded";
		public const string kGarageMove						= "GarageMove";
		public const string kMoveUp							= "MoveUp";
		public const string kMoveDown						= "MoveDown";
		public const string kMoveLeft						= "MoveLeft";
		public const string kMoveRight						= "MoveRight";
		public const string kShootTap						= "ShootTap";
		public const string kShootSwipeUp					= "kShootSwipeUp";
		public const string kShootSwipeDown					= "kShootSwipeDown";
		public const string kSpecialCharged					= "SpecialCharged";
		public const string kSuicide						= "Suicide";

		/// <summary>
		/// Only the Instance getter sets this. The public constructor can still create other
		/// managers, which Instance does not return.
		/// </summary>
		protected static EchoInputSignalManager s_instance = null;

		public EchoInputSignalManager()
			{
			AddSignal( kInputBegan, new SKSignal<int>());
			AddSignal( kInputEnded, new SKSignal<int>());
			AddSignal( kGarageMove,	new SKSignal<float>());
			AddSignal( kMoveUp,		new SKSignal<float>());
			AddSignal( kMoveDown,	new SKSignal<float>());
			AddSignal( kMoveLeft,	new SKSignal<float>());
			AddSignal( kMoveRight,	new SKSignal<float>());
			AddSignal( kShootTap,	new SKSignal());
			AddSignal( kShootSwipeUp,	new SKSignal());
			AddSignal( kShootSwipeDown,	new SKSignal());
			AddSignal( kSpecialCharged,	new SKSignal());
			AddSignal( kSuicide,	new SKSignal());
			}

		// Instance
		//
		public static EchoInputSignalManager Instance
			{
			get 
				{
				// The first access runs the constructor, which registers all twelve signals; later
				// accesses reuse that object.
				if ( s_instance == null )
					{
					s_instance = new EchoInputSignalManager();
					}
				
				return s_instance;
				}
			}
		}
	}
