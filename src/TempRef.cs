/*
 * Only holds an array of prefab references set in the inspector.
 */
using UnityEngine;

public class TempRef : MonoBehaviour
{
    public GameObject[] m_prefabs;
}
