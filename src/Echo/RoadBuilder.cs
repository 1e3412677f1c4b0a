/*
 * Builds the road ahead of the player car one tile at a time and keeps a record of the tiles that
 * exist. Each Update calls BuildNextBlock, which returns while the newest tile lies more than
 * m_BuildOutDistance ahead of the car. Otherwise it picks the next tile from the previous tile's
 * type, stage and lane restriction, places it at that tile's end marker and calls itself again.
 * Run counters, the in-game flag and the in-game block count steer the choice; StartGame and
 * StopGame set the last two through signals subscribed in Awake. CleanupBlock drops a tile from
 * the lists.
 */
namespace Echo {
using UnityEngine;
using System.Collections.Generic;

public class RoadBuilder : MonoBehaviour {

    /// <summary>
    /// Set in Awake when the game mode string is "Endless" and read only through IsEndlessMode.
    /// </summary>
    private bool mEndlessMode;

	public List<GameObject> TunnelBlocks { get { return m_tunnelBlocks; } }
	public List<GameObject> Blocks { get { return m_Blocks; } }

    public bool IsEndlessMode () {
        return mEndlessMode;
    }

	/// <summary>
	/// Tunnel-type tiles currently built, a subset of m_Blocks in build order; getDistanceToTunnel
	/// and the tunnel queries scan it, and CleanupBlock shrinks it.
	/// </summary>
	private List<GameObject> m_tunnelBlocks;
	/// <summary>
	/// Every tile built and not yet cleaned up, in build order; its last entry is the farthest
	/// tile, and BuildNextBlock measures the build-out against it.
	/// </summary>
	private List<GameObject> m_Blocks;

	/// <summary>
	/// Z of the last meter-sign pair, or the car's z at the last build while out of game or before
	/// the FTUE is seen; the next pair goes m_MeterSignInterval beyond it.
	/// </summary>
	private float m_lastMeterSignDistance;
	private float m_MeterSignInterval = 1000;
	/// <summary>
	/// Car z when in-game sign counting began; zero means not yet set, and sign labels are
	/// distances from it.
	/// </summary>
	private float m_MeterSignStartZ;

	private string m_lastTile = string.Empty;

	private GameObject m_prevBlock;

	private bool m_inGame;
	/// <summary>
	/// Seeded by StartGame from fog distance and raised by each build; while below 5 only random
	/// city tiles are chosen.
	/// </summary>
	private int m_numBlocksBuiltInGame;

	/// <summary>
	/// Length of the current run of each tile kind, raised by the matching Create method and reset
	/// after a build whose tile is of another kind; the divided road counter resets on any tile
	/// that is not CenterBlocked.
	/// </summary>
	private int m_numCityBlocksInRow;
	private int m_numHillBlocksInRow;
	private int m_numDividedRoadBlocksInRow;
	private int m_numForestBlocksInRow;

	/// <summary>
	/// How far ahead of the car, in z, the newest tile must lie before BuildNextBlock stops
	/// building.
	/// </summary>
	[SerializeField]
	private float m_BuildOutDistance;

    /// <summary>
    /// Returns the smallest positive z gap from the car to a tunnel tile's position, so tunnels at
    /// or behind the car are skipped; with none ahead it returns float.MaxValue. Example: car at
    /// 100 and tunnels at 80 and 340 give 240.
    /// </summary>
    public float getDistanceToTunnel() {

        GameObject playerCarObj = EchoServiceLocator.singleton.PlayerCar.gameObject;

        float nClosestFrontDistance = float.MaxValue;
        for(int i=0; i<m_tunnelBlocks.Count; i++) {
            float fDist = 0f;
            float z = m_tunnelBlocks[i].transform.position.z;
            fDist = z - playerCarObj.transform.position.z;

            if(fDist > 0f && fDist < nClosestFrontDistance) {
                nClosestFrontDistance = fDist;
            }
        }

        return nClosestFrontDistance;
    }

	/// <summary>
	/// Builds one tile per call level and recurses, so a single call fills the whole gap up to the
	/// build-out.
	/// </summary>
	public void BuildNextBlock()
	{
		Vector3 targetPos = EchoServiceLocator.singleton.PlayerCar.transform.position;
		float driverPosition = targetPos.z;

		float lastBuildLegth = 0;
		float lastBuildLengthDistance = 0;

		// With no tiles yet the built distance counts as zero, so a car at or past z 0 with a
		// non-negative build-out always gets a first tile.
		if (m_Blocks.Count > 0) {
			lastBuildLengthDistance = m_Blocks[m_Blocks.Count-1].transform.position.z;
		}

		// check what distance we have build this far
		if (lastBuildLengthDistance-driverPosition > m_BuildOutDistance)
			return;

        // Counted before the choice, so the below-5 test sees this block included.
        ++m_numBlocksBuiltInGame;

		Quaternion nextPieceRotation;
		// A zero-degree rotation, the identity, used for every tile and sign.
		nextPieceRotation = Quaternion.AngleAxis (0, Vector3.forward);

		Vector3 nextPosition = Vector3.zero;

        // Each tile starts where the previous tile's end marker child sits; the first tile goes at
        // the origin.
        if (m_prevBlock) {
            var lastBlock = m_prevBlock.GetComponentInChildren<TileEndLocScript>().gameObject;
            nextPosition = lastBlock.transform.position;
        }

        // Divided highway starts, forest entries from tunnels and hills-to-forest exits are only
        // picked on day levels.
        bool allowRandomDividedHighway = false;
		
		if (EchoServiceLocator.singleton.IsDayLevel)
			allowRandomDividedHighway = true;

		bool allowRandomTunnels = true;

		AiChaserSpawnerScript.AiType ait = EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType;

		// With these chaser types a tunnel start is always the plain TunnelTiles start, never the
		// TunnelMidBlocked one.
		if (ait == AiChaserSpawnerScript.AiType.Behemoth || 
			ait == AiChaserSpawnerScript.AiType.BossCream || 
			ait == AiChaserSpawnerScript.AiType.BossJet || 
			ait == AiChaserSpawnerScript.AiType.BossGhost || 
			ait == AiChaserSpawnerScript.AiType.Copter)
			allowRandomTunnels = false;

		bool allowForestHillBlocks = true;
		// With Copter or BossCream chasers an unblocked city tile is always followed by another
		// city tile, so no bridge, divided road or tunnel begins from the city.
		if (ait == AiChaserSpawnerScript.AiType.Copter || 
			ait == AiChaserSpawnerScript.AiType.BossCream)
			allowForestHillBlocks = false;

		int kExpLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel");

		GameObject nextBlock = null;
        if (m_prevBlock == null) 
		{
			// The very first tile is always a random city tile.
			nextBlock = CreateCityBlock (nextPosition, nextPieceRotation);
		}
		else  
		{
			RoadTileScript prevTileScript = m_prevBlock.GetComponent<RoadTileScript> ();
			// One roll in 0..99 is shared by every branch below; e.g. 60 fails a run's below-50
			// chance but passes the divided highway's below-70.
			int randChance = UnityEngine.Random.Range (0, 100);

			// Out of game, during the first in-game blocks, or below experience level 2, the road
			// is random city tiles that do not raise the city run counter.
			if(!m_inGame || m_numBlocksBuiltInGame < 5 || (kExpLevel < 2 && m_inGame) ) {
				nextBlock = EchoServiceLocator.singleton.PrefabFactory.GetRandom("RoadTiles", nextPosition, nextPieceRotation);
			}
			else if( prevTileScript.MyTileType == RoadTileScript.TileType.City)
			{
				if (prevTileScript.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked) {
					// A divided road always continues while fewer than six tiles are in the run,
					// continues on a roll below 50 up to eight, and must end past eight: with
					// count 7, roll 30 continues and roll 60 ends.
					if ((randChance < 50 || m_numDividedRoadBlocksInRow < 6) && m_numDividedRoadBlocksInRow <= 8) {
						nextBlock = CreateDividedRoad ("Mid", nextPosition, nextPieceRotation);
					} else {
						nextBlock = CreateDividedRoad ("End", nextPosition, nextPieceRotation);
					}
				} 
				else if(((randChance < 50 || m_numCityBlocksInRow < 6) && m_numCityBlocksInRow <= 8)
                     || allowForestHillBlocks == false)
				{
					// The same run rule applies to city tiles, except that when forest and hill
					// blocks are barred the city run never ends.
					nextBlock = CreateCityBlock (nextPosition, nextPieceRotation);
				} 
				else if(kExpLevel >= 18 && randChance < 70  && allowRandomDividedHighway != false)
				{
					// The city run is ending: divided highway needs level 18+, a day level and
					// roll below 70; bridge needs level 10+ and roll below 85; otherwise a tunnel.
					// At level 20 by day, roll 60 gives divided highway, 80 a bridge, 90 a tunnel.
					nextBlock = CreateDividedRoad ("Start", nextPosition, nextPieceRotation);
				}
				else if(kExpLevel >= 10 && randChance < 85 )
				{
					nextBlock = CreateBridgeBlock ("BridgeStart", nextPosition, nextPieceRotation);
				}
				else
				{
					nextBlock = CreateTunnelStart(nextPosition, nextPieceRotation, allowRandomTunnels);
				}
			} 
			else if(prevTileScript.MyTileType == RoadTileScript.TileType.Bridge)
			{
				if(prevTileScript.MyTileStage == RoadTileScript.TileStage.Start)
				{
					// Bridges always run Start, Mid, End, then a city tile.
					nextBlock = CreateBridgeBlock("BridgeMid", nextPosition, nextPieceRotation);
				}
				else if(prevTileScript.MyTileStage == RoadTileScript.TileStage.Mid)
				{
					nextBlock = CreateBridgeBlock("BridgeEnd", nextPosition, nextPieceRotation);
				}
				else if(prevTileScript.MyTileStage == RoadTileScript.TileStage.End)
				{
					nextBlock = CreateCityBlock(nextPosition, nextPieceRotation);
				}
			}
			else if(prevTileScript.MyTileType == RoadTileScript.TileType.Tunnel)
			{
				if(prevTileScript.MyTileStage == RoadTileScript.TileStage.Start)
				{
					// A tunnel mid takes the lane restriction of the tile before it, through
					// CreateTunnelMid.
					nextBlock = CreateTunnelMid(prevTileScript, nextPosition, nextPieceRotation);
				}
				else if(prevTileScript.MyTileStage == RoadTileScript.TileStage.Mid)
				{
                    // In order: another mid (roll below 50, level below 14), hills (roll below 70,
                    // unblocked, level above 14), forest (roll below 90, unblocked, day level),
                    // else the end. At level 10 in an unblocked day tunnel, roll 40 extends, 60
                    // enters forest, 95 ends.
                    if (randChance < 50 && kExpLevel < 14) {
						nextBlock = CreateTunnelMid(prevTileScript, nextPosition, nextPieceRotation);
                    } else if(randChance < 70 &&  prevTileScript.MyLaneRestriction == RoadTileScript.LaneRestriction.None && kExpLevel > 14) {
                        nextBlock = CreateHillsBlock("Start", nextPosition, nextPieceRotation);
                    } else if(randChance < 90 &&  prevTileScript.MyLaneRestriction == RoadTileScript.LaneRestriction.None && allowRandomDividedHighway != false) {
						nextBlock = CreateForestBlock("Start", nextPosition, nextPieceRotation);
					} else {
						// The end piece comes from TunnelTiles whether or not the tunnel was
						// blocked.
						nextBlock = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("TunnelTiles", "TunnelEnd", nextPosition, nextPieceRotation);
					}
				}
				else if(prevTileScript.MyTileStage == RoadTileScript.TileStage.End)
				{
					nextBlock = CreateCityBlock(nextPosition, nextPieceRotation);
				}
			}
			else if(prevTileScript.MyTileType == RoadTileScript.TileType.Hills)
			{
				if(prevTileScript.MyTileStage == RoadTileScript.TileStage.Start)
				{
					nextBlock = CreateHillsBlock("Mid", nextPosition, nextPieceRotation);
				}
				else if(prevTileScript.MyTileStage == RoadTileScript.TileStage.Mid)
				{
					// Hills follow the city run rule; an ending run exits to forest on roll below
					// 75 at level 22 or higher on a day level, else to the hills end tile.
					if((randChance < 50 || m_numHillBlocksInRow < 6) && m_numHillBlocksInRow <= 8) {
						nextBlock = CreateHillsBlock("Mid", nextPosition, nextPieceRotation);
					} else {
                        if (randChance < 75 && kExpLevel >= 22 && allowRandomDividedHighway != false) {
							nextBlock = CreateHillsBlock ("ToForest", nextPosition, nextPieceRotation);
						} else {
							nextBlock = CreateHillsBlock ("End", nextPosition, nextPieceRotation);
						}
					}
				}
				else if(prevTileScript.MyTileStage == RoadTileScript.TileStage.End)
				{
					// After a hills end the road returns to a tunnel mid with the end tile's lane
					// restriction; CreateTunnelMid has no tile for LeftBlocked or RightBlocked.
					nextBlock = CreateTunnelMid(prevTileScript, nextPosition, nextPieceRotation);
				}
			}
			else if(prevTileScript.MyTileType == RoadTileScript.TileType.Forest)
			{
				if(prevTileScript.MyTileStage == RoadTileScript.TileStage.Start)
				{
					nextBlock = CreateForestBlock("Mid", nextPosition, nextPieceRotation);
				}
				else if(prevTileScript.MyTileStage == RoadTileScript.TileStage.Mid)
				{
					// Forest runs follow the same rule, then leave toward hills on roll below 75
					// and end otherwise.
					if((randChance < 50 || m_numForestBlocksInRow < 6) && m_numForestBlocksInRow <= 8) {
						nextBlock = CreateForestBlock("Mid", nextPosition, nextPieceRotation);
					} else {
						if(randChance < 75 ) {
							nextBlock = CreateForestBlock("ToHills", nextPosition, nextPieceRotation);
						} else {
							nextBlock = CreateForestBlock("End", nextPosition, nextPieceRotation);
						}
					}
				}
				else if(prevTileScript.MyTileStage == RoadTileScript.TileStage.End)
				{
					nextBlock = CreateTunnelMid(prevTileScript, nextPosition, nextPieceRotation);
				}
			}

			// Null means no branch matched, such as a bridge, tunnel, hills or forest tile at
			// stage Open, or a lane restriction CreateTunnelMid has no tile for.
			if (nextBlock == null && Debug.isDebugBuild)
				Debug.LogError("FAILED TO CREATE TILE!!! pTileType: " + prevTileScript.MyTileType + " pTileStage: " + prevTileScript.MyTileStage);
		}


		// Registering the tile makes it the new build-out end the next call measures against.
		m_Blocks.Add (nextBlock);
		RoadTileScript nextTileScript = nextBlock.GetComponent<RoadTileScript> ();

		if (nextTileScript.MyTileType == RoadTileScript.TileType.Tunnel)
			m_tunnelBlocks.Add (nextBlock);

		// Resets run after the Create method raised its counter, so a run's count includes the
		// tile just built.
		if (nextTileScript.MyTileType != RoadTileScript.TileType.City)
			m_numCityBlocksInRow = 0;

		if (nextTileScript.MyTileType != RoadTileScript.TileType.Hills)
			m_numHillBlocksInRow = 0;

		if (nextTileScript.MyLaneRestriction != RoadTileScript.LaneRestriction.CenterBlocked)
			m_numDividedRoadBlocksInRow = 0;

		if (nextTileScript.MyTileType != RoadTileScript.TileType.Forest)
			m_numForestBlocksInRow = 0;

		// A city tile with CenterBlocked lanes resets the city run.
		if (nextTileScript.MyTileType == RoadTileScript.TileType.City && nextTileScript.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked)
			m_numCityBlocksInRow = 0;


		// Until the game is on and the FTUE is seen, the sign baseline follows the car; the first
		// in-game build after that fixes the start z the signs count from.
		if (!m_inGame || !EchoServiceLocator.singleton.FTUEManager.HasSeenGameFTUE)
		{
			m_lastMeterSignDistance = driverPosition;
		}
		else
		{
			if (m_MeterSignStartZ == 0)
			{
				m_MeterSignStartZ = driverPosition;
				m_lastMeterSignDistance = driverPosition;
			}
		}


		GameObject lastblock = nextBlock.GetComponentInChildren<TileEndLocScript>().gameObject;
		// One sign pair at most per tile, m_MeterSignInterval past the last. Example: start 5000,
		// last 5000, a tile ending at 6020 gets signs at z 6000 labelled 1000.
		if (lastblock.transform.position.z > m_lastMeterSignDistance + m_MeterSignInterval)
		{
			RoadTileScript nsTileScript = nextBlock.GetComponent<RoadTileScript> ();

			// Signs stand 10 units to each side of the road centre, 8 inside tunnels; the second
			// sign mirrors x.
			float SignOffsetX = -10;
			if (nsTileScript.MyTileType == RoadTileScript.TileType.Tunnel)
				SignOffsetX = -8;
			
			Vector3 signPosition = new Vector3 (SignOffsetX, 2, m_lastMeterSignDistance + m_MeterSignInterval);	
			GameObject SignObj = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Signs", "Meter", signPosition, nextPieceRotation);

			signPosition.x = signPosition.x * -1;
			GameObject SignObj2 = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Signs", "Meter", signPosition, nextPieceRotation);

			// Parenting puts the signs in the tile's hierarchy, so they go wherever the tile goes,
			// including through CleanupBlock.
			SignObj.transform.parent = nextBlock.transform;
			SignObj2.transform.parent = nextBlock.transform;

			m_lastMeterSignDistance = m_lastMeterSignDistance + m_MeterSignInterval;

			MeterMarker robMeter = SignObj.GetComponent<MeterMarker>();
			MeterMarker robMeter2 = SignObj2.GetComponent<MeterMarker>();

			// Labels are distance since the start z, each value truncated to int before
			// subtracting.
			robMeter.SetMileMark((int)m_lastMeterSignDistance - (int)m_MeterSignStartZ);
			robMeter2.SetMileMark((int)m_lastMeterSignDistance - (int)m_MeterSignStartZ);

			TextMesh meter1TextMesh = SignObj.GetComponentInChildren<TextMesh>();
			TextMesh meter2TextMesh = SignObj2.GetComponentInChildren<TextMesh>();
			
			// The text z offset shrinks with the car's distance by 0.75 times the fraction of
			// 50000 reached: at z 25000 by 0.375, from 50000 on by the full 0.75.
			float fodge = 0.75f * Mathf.Clamp(driverPosition / 50000f, 0f, 1f);
			meter1TextMesh.offsetZ = meter1TextMesh.offsetZ - fodge;
			meter2TextMesh.offsetZ = meter2TextMesh.offsetZ - fodge;

			Debug.Log ("distance fudge: " + fodge);
		}

		nextBlock.transform.parent = this.transform;
		// The recursive call chains from this tile, so it must become the previous tile first.
		m_prevBlock = nextBlock;

		// Recursion stops at the build-out check at the top; stack depth equals the tiles built in
		// this pass.
		BuildNextBlock ();
	}

    /// <summary>
    /// City, hills, forest and divided road creators raise their run counter; bridges have none,
    /// their length being fixed by stage.
    /// </summary>
    private GameObject CreateCityBlock(Vector3 _pos, Quaternion _rot)
    {
        ++m_numCityBlocksInRow;
		return EchoServiceLocator.singleton.PrefabFactory.GetRandom ("RoadTiles", _pos, _rot);
    }

    private GameObject CreateHillsBlock(string _stage, Vector3 _pos, Quaternion _rot)
    {
        ++m_numHillBlocksInRow;
		return EchoServiceLocator.singleton.PrefabFactory.GetSpecific("HillTiles", _stage, _pos, _rot);
    }
	
    private GameObject CreateBridgeBlock(string _stage, Vector3 _pos, Quaternion _rot)
    {
		return EchoServiceLocator.singleton.PrefabFactory.GetSpecific("BridgeTiles", _stage, _pos, _rot);
    }

    private GameObject CreateForestBlock(string _stage, Vector3 _pos, Quaternion _rot)
    {
        ++m_numForestBlocksInRow;
		return EchoServiceLocator.singleton.PrefabFactory.GetSpecific("ForestTiles", _stage, _pos, _rot);
    }
	
    private GameObject CreateDividedRoad(string _stage, Vector3 _pos, Quaternion _rot)
    {
        ++m_numDividedRoadBlocksInRow;
		return EchoServiceLocator.singleton.PrefabFactory.GetSpecific("DividedRoad", _stage, _pos, _rot);
    }


    /// <summary>
    /// The blocked variant needs level 6 or more, a roll of 50 or above and the flag true. At level
    /// 8 with the flag true, roll 30 gives the plain start and 70 the blocked one.
    /// </summary>
    private GameObject CreateTunnelStart(Vector3 _pos, Quaternion _rot, bool _allowDividedHighway)
    {
        GameObject pTileObj = null;

        int kExpLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel");
		AiChaserSpawnerScript.AiType ait = EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType;

		int randChance = UnityEngine.Random.Range (0, 100);
		if(kExpLevel < 6 || randChance < 50 || _allowDividedHighway == false)
		{
			pTileObj = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("TunnelTiles", "TunnelStart", _pos, _rot);
		}
		else
		{
			pTileObj = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("TunnelMidBlocked", "TunnelStart", _pos, _rot);
		}
		
        return pTileObj;
    }

    /// <summary>
    /// Only None and CenterBlocked have a matching tunnel mid; other restrictions return null.
    /// </summary>
    private GameObject CreateTunnelMid(RoadTileScript _pTile, Vector3 _pos, Quaternion _rot)
    {
        GameObject pTileObj = null;

		if (_pTile.MyLaneRestriction == RoadTileScript.LaneRestriction.None)
		{
			pTileObj = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("TunnelTiles", "TunnelMid", _pos, _rot);
		}
		else if (_pTile.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked)
		{
			pTileObj = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("TunnelMidBlocked", "TunnelMid", _pos, _rot);
		}

        return pTileObj;
	}

	/// <summary>
	/// Expects a boundary object that is a direct child of a tile; the tile is removed from both
	/// lists and exterminated with no delay.
	/// </summary>
	public void CleanupBlock(GameObject _boundry)
	{
		GameObject block = _boundry.transform.parent.gameObject;
		
		if (m_tunnelBlocks.Contains(block))
			m_tunnelBlocks.Remove(block);

		m_Blocks.Remove (block);

		EchoServiceLocator.singleton.PrefabFactory.Exterminate (block, 0f);
	}

	void Awake()
	{
		// The lists must exist before any build, so they are created here ahead of StartUp or
		// Update.
		m_tunnelBlocks = new List<GameObject> ();
		m_Blocks = new List<GameObject> ();

        if (EchoServiceLocator.singleton.GameInfo.GameMode == "Endless")
        {
            mEndlessMode = true;
        }

		// Paired with the unsubscribes in OnDestroy so the signal manager keeps no handlers for a
		// destroyed builder.
		EchoSignalManager.Instance.SubscribeToSignal ("StartGame", StartGame);
		EchoSignalManager.Instance.SubscribeToSignal ("StopGame", StopGame);
	}

	public void StartUp() {
		BuildNextBlock();
	}

	void OnDestroy()
	{
		m_Blocks.Clear ();
		m_tunnelBlocks.Clear ();

		EchoSignalManager.Instance.UnsubscribeToSignal ("StartGame", StartGame);
		EchoSignalManager.Instance.UnsubscribeToSignal ("StopGame", StopGame);
	}

	void Update()
	{
		// Keeps the build-out ahead of the car; BuildNextBlock returns at once while enough road lies ahead.
		if (EchoServiceLocator.singleton.PlayerCar == null) return;

		BuildNextBlock();
	}

	public void StartGame() {
		m_inGame = true;

		// Seeding from fog distance shortens the random opening: fog 250 seeds 2, so the first two
		// in-game builds are random city tiles and the third uses the full choice; fog of 500 or
		// more skips it.
		m_numBlocksBuiltInGame = ((int)(EchoServiceLocator.singleton.PerformanceManager.MaxFogDistance))/100;
	}

	public void StopGame() {
		m_inGame = false;
	}

	public bool AnyTunnelBlocksInBuildOut()
	{
		bool bAnyTunnels = false;

		if (m_tunnelBlocks.Count > 0)
			bAnyTunnels = true;

		return bAnyTunnels;
	}

	/// <summary>
	/// A tile counts as split when its lane restriction is anything but None; this checks tunnels
	/// only, the next method every tile.
	/// </summary>
	public bool AnySplitTunnelBlocksInBuildOut()
	{
		bool bAnySplitTunnels = false;

		for (int i = 0; i < m_tunnelBlocks.Count; ++i)
		{
			RoadTileScript pScript = m_tunnelBlocks[i].GetComponent<RoadTileScript>();
			if (pScript.MyLaneRestriction != RoadTileScript.LaneRestriction.None)
				bAnySplitTunnels = true;
		}

		return bAnySplitTunnels;
	}

	public bool AnySplitBlocksInBuildOut()
	{
		bool bAnySplitBlocks = false;

        for (int i = 0; i < m_Blocks.Count; ++i)
        {
			RoadTileScript pScript = m_Blocks[i].GetComponent<RoadTileScript>();
			if (pScript.MyLaneRestriction != RoadTileScript.LaneRestriction.None)
				bAnySplitBlocks = true;
		}

		return bAnySplitBlocks;
	}
}
}
