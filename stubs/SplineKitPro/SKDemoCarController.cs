// Stand-in for Spline Kit Pro's demo car controller (the kit is not available here): a component the game switches
// on and off; the stand-in drives nothing itself.
using UnityEngine;

public class SKDemoCarController : MonoBehaviour
{
}
