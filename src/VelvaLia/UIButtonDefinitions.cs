/*
 * Declares an empty abstract class with no members or behaviour.
 */
using UnityEngine;

namespace VelvaLia
{
public abstract class UIButtonDefinitions
{
}
}
