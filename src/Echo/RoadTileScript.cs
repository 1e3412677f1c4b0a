/*
 * Holds a road tile's kind, its stage within a multi-tile section and which lane is blocked, all
 * set in the inspector and exposed read-only. RoadBuilder reads them from the previous tile to
 * choose the next one and reset its run counters.
 */
namespace Echo {
using UnityEngine;

public class RoadTileScript : MonoBehaviour 
{
    public enum TileType
    {
        City = 0,
        Tunnel,
        Bridge,
        Hills,
        Forest,
    }

    public enum TileStage
    {
        Open = 0,
        Start,
        Mid,
        End,
    }

    public enum LaneRestriction
    {
        None = 0,
        LeftBlocked,
        CenterBlocked,
        RightBlocked,
    }

	[SerializeField]
	private TileType m_tileType;
	public TileType MyTileType { get { return m_tileType; } }

	[SerializeField]
	private TileStage m_tileStage;
	public TileStage MyTileStage { get { return m_tileStage; } }

	[SerializeField]
	private LaneRestriction m_laneRestriction;
	public LaneRestriction MyLaneRestriction { get { return m_laneRestriction; } }

	void Start () 
    {
    }
}
}
