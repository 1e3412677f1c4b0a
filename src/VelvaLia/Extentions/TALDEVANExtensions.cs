/*
 * Adds GameObject helpers that find components by a type they implement rather than by their
 * concrete type, plus a helper for a collider's world-space center. The interface lookups share
 * one pattern. A non-interface T is rejected with a logged error. Otherwise the object's
 * components, or those of it and its parents, are collected and filtered with OfType so that only
 * components castable to T remain. GetAbstract skips the interface check and accepts any class
 * type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelvaLia.Extentions;

namespace VelvaLia.Extentions
{
    static class TALDEVANExtensions
    {
        /// <summary>
        /// Takes GO, returns the abstract class of T. "Sits side by side with GetComponent".
        /// </summary>
        /// <typeparam name="T">Whatever you want</typeparam>
        /// <param name="inObj"></param>
        /// <returns></returns>
        public static T GetAbstract<T>(GameObject inObj)
            where T : class
        {
            Component[] components = inObj.GetComponents<Component>();

            // Returns the first component castable to T in GetComponents order, or null when none
            // matches.
            return (from component in components.OfType<T>() select component).FirstOrDefault();
        }

        /// <summary>
        /// Returns your typed GetComponent.. FirstOrDefault, assumes just one of the interfaces per gameobject. ***MAKE SURE TO ONLY USE THIS WITH INTERFACES***
        /// </summary>
        /// <typeparam name="T">Whatever interface you want.</typeparam>
        /// <param name="inObj"></param>
        /// <returns></returns>
        public static T GetInterface<T>(this GameObject inObj)
            where T : class
        {

            if (!typeof(T).IsInterface)
            {
                Debug.LogError(typeof(T).ToString() + ": is not an actual interface!");
                return null;
            }

            Component[] components = inObj.GetComponents<Component>();

            return (from component in components.OfType<T>() select component).FirstOrDefault();
        }

        public static T GetInterfaceInParent<T>(GameObject inObj)
            where T : class
        {
             // Excludes inactive objects from the search.
             return GetInterfaceInParent<T>(inObj, false);
        }

        public static T GetInterfaceInParent<T>(GameObject inObj, bool includeInactive)
            where T : class
        {

            if (!typeof(T).IsInterface)
            {
                Debug.LogError(typeof(T).ToString() + ": is not an actual interface!");
                return null;
            }

            // Covers the object itself as well as its ancestors.
            Component[] components = inObj.GetComponentsInParent<Component>(includeInactive);

            return (from component in components.OfType<T>() select component).FirstOrDefault();
        }

        public static IEnumerable<T> GetInterfaces<T>(this GameObject inObj)
            where T : class
        {

            if (!typeof(T).IsInterface)
            {
                Debug.LogError(typeof(T).ToString() + ": is not an actual interface!");
                // Returns an empty sequence rather than null, so callers can enumerate the result
                // without a check.
                return Enumerable.Empty<T>();
            }

            Component[] components = inObj.GetComponents<Component>();

            // The query is deferred: the component array is taken now, but filtering runs each
            // time the result is enumerated.
            return from component in components.OfType<T>() select component;
        }

        public static Vector3 GetColliderPosition(this GameObject go)
        {
            if (go != null)
            {
                var collider = go.GetComponent<Collider>();
                if (collider != null)
                {
                    // The exact type is compared, so a subclass of these colliders falls through
                    // to the transform position below. For a box centered at local (0, 1, 0) on an
                    // unrotated, unscaled transform at (5, 0, 0), the result is (5, 1, 0).
                    if (collider.GetType() == typeof(BoxCollider))
                    {
                        return (((BoxCollider) collider).transform.TransformPoint(((BoxCollider) collider).center));
                    }
                    else if (collider.GetType() == typeof(SphereCollider))
                    {
                        return (((SphereCollider) collider).transform.TransformPoint(((SphereCollider) collider).center));
                    }
                    else if (collider.GetType() == typeof(CapsuleCollider))
                    {
                        return (((CapsuleCollider) collider).transform.TransformPoint(((CapsuleCollider) collider).center));
                    }
                    else
                    {
                        return collider.transform.position;
                    }
                }
                else
                {
                    return go.transform.position;
                }
            }
            else
            {
                // A null object yields the origin rather than throwing.
                return Vector3.zero;
            }
        }
    }
}
