/*
 * Wrappers around Unity's Destroy and DestroyImmediate. The GameObject extension casts to Object
 * so that the call reaches the plain overload instead of calling itself.
 */
using UnityEngine;


namespace VelvaLia.Util.Impl
{

    public static class TALDEVANGameObject
    {

        public static void Exterminate(UnityEngine.Object _obj, float _t=0.0f)
        {
            GameObject.Destroy(_obj, _t);
        }

        public static void Exterminate(this GameObject _obj, float _t = 0.0f)
        {
            Exterminate((UnityEngine.Object)_obj, _t);
        }

        public static void ExterminateImmediate(UnityEngine.Object _obj, bool _allowDestroyingAssets = false)
        {
            GameObject.DestroyImmediate(_obj, _allowDestroyingAssets);
        }
    }

}
