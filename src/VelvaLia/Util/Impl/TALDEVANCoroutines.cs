/*
 * Coroutine that waits the given delay in real seconds, unaffected by timeScale; a delay of zero
 * or less ends at once.
 */
using System.Collections;
using UnityEngine;

namespace VelvaLia.Util.Impl
{
    public static class TALDEVANCoroutines
    {
        public static IEnumerator WaitForUnscaledSeconds(float delay)
        {
            while ((delay -= Time.unscaledDeltaTime) > 0)
            {
                yield return null;
            }
        }
    }
}
