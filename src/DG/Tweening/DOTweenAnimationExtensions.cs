/*
 * Adds a Component extension that tests whether the component is a T, including subclasses.
 */
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenAnimationExtensions
    {
        public static bool IsSameOrSubclassOf<T>(this Component t)
        {
            return t is T;
        }
    }
}
