using UnityEngine;
using SKSignals;

// Signals are a better way to communicate between other objects rather than statics, etc. 
//	Signals help with type safety and are easy to hook up in the editor.

// https://github.com/PixelPlacement/SKSignals
// Built using an object instead of a scene object since it does everything we need.
// A static member variable works too: http://answers.unity3d.com/questions/779592/how-to-make-a-global-accessible-dispatcher-or-even.html
// Do not make it a scene object since it will cease to exist when a level scene is unloaded.

namespace VelvaLia
{	
/// <summary>
/// Global signal hub that registers the base signals every game can use.
/// </summary>
public class TaldevanSignalManager : SKSignalManager
{
	// Static Constant Data
	
	public const string kSocialAuthenticated = "SocialAuthenticated";
	
	// object sender = null
	public const string kUIButtonPressed = "UIButtonPressed";
	
	// string sName
	public const string kPlayAudioClip = "PlayAudioClip";
	
	
	// Singleton Pattern
		
	// Singleton data
	protected static TaldevanSignalManager s_instance;
	
	protected TaldevanSignalManager()
	{
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log("TaldevanSignalManager Construction");
		
		// The basic signals available to base game logic
		AddSignal(kSocialAuthenticated, new SKSignal());
		// Listeners must use these payload types: a string then an object, and a single string
		// below.
		AddSignal<string, object>(kUIButtonPressed, new SKSignal<string, object>());
		AddSignal<string>(kPlayAudioClip, new SKSignal<string>());	
	}
	
	/// <summary>
	/// Created on first access and held in a static, so it is not tied to any loaded scene.
	/// </summary>
	public static TaldevanSignalManager Instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new TaldevanSignalManager();
			return s_instance;
		}
	}
	// end singleton
} // end TaldevanSignalManager class
} // end namespace VelvaLia
