/*
 * A static state machine that eases Time.timeScale toward a target and back to 1, moving Off,
 * BlendIn, On, BlendOut and Off again. Update must be called each frame to advance it, and each
 * blend step rescales fixedDeltaTime so physics steps follow the time scale. Activation is ignored
 * unless the mode is Off, and optional callbacks run when a blend in or a blend out completes.
 */
using VelvaLia.Math;
using System;
using UnityEngine;

namespace VelvaLia.Util.Impl
{
    public class TALDEVANBulletTime
    {
        public enum BulletTimeMode
        {
            eBulletTimeOff = 0,
            eBulletTimeBlendIn,
            eBulletTimeOn,
            eBulletTimeBlendOut
        }

        static BulletTimeMode s_mode;

        static float s_remainingTime;
        static float s_smoothIn = 0.01f;
        static float s_smoothOut = 0.01f;
        static float s_tolerance = 0.001f;
        /// <summary>
        /// This is the value the blends ease toward; it is reset to 1 for the blend out.
        /// </summary>
        static float s_target = 1.0f;

        static Action s_blendInCallback;
        static Action s_blendOutCallback;

        public static BulletTimeMode Mode
        {
            get
            {
                return s_mode;
            }
        }

        public static bool Active
        {
            get
            {
                return s_mode != BulletTimeMode.eBulletTimeOff;
            }
        }

        public static void SetBlendCompleteCallbacks(Action blendInCallback, Action blendOutCallback)
        {
            s_blendInCallback = blendInCallback;
            s_blendOutCallback = blendOutCallback;
        }

        public static void Update()
        {
            if (s_mode == BulletTimeMode.eBulletTimeBlendIn)
            {
                Time.timeScale = TALDEVANMath.SmoothEasyIn(Time.timeScale, s_target, s_smoothIn, s_tolerance);
                // The fixed step is one frame at the target frame rate, scaled by timeScale: at 60
                // fps and a time scale of 0.5, it is 1/120 s.
                Time.fixedDeltaTime = (1.0f / Application.targetFrameRate) * Time.timeScale;

                // The mode moves on only when the eased value exactly equals the target.
                if (Time.timeScale == s_target)
                {
                    s_mode = BulletTimeMode.eBulletTimeOn;

                    if (s_blendInCallback != null)
                    {
                        s_blendInCallback.Invoke();
                    }
                }
            }
            else if (s_mode == BulletTimeMode.eBulletTimeOn)
            {
                // A negative remaining time, set by ActivateIn, holds bullet time until
                // ActivateOut is called. A duration counts down in unscaled seconds, so it is real
                // time despite the slowdown. A duration of 0 starts the blend out on the first On
                // frame.
                if (s_remainingTime >= 0)
                {
                    s_remainingTime -= Time.unscaledDeltaTime;

                    if (s_remainingTime <= 0.0f)
                    {
                        s_mode = BulletTimeMode.eBulletTimeBlendOut;
                        s_target = 1.0f;
                    }
                }
            }
            else if (s_mode == BulletTimeMode.eBulletTimeBlendOut)
            {
                Time.timeScale = TALDEVANMath.SmoothEasyIn(Time.timeScale, s_target, s_smoothOut, s_tolerance);
                Time.fixedDeltaTime = (1.0f / Application.targetFrameRate) * Time.timeScale;

                if (Time.timeScale == s_target)
                {
                    // The mode is still BlendOut here, so Deactivate runs the blend-out callback.
                    Deactivate();
                }
            }
        }

        public static void ActivateWithDuration(float duration, float target, float smoothIn, float smoothOut, float tolerance)
        {
            if (s_mode == BulletTimeMode.eBulletTimeOff)
            {
                s_mode = BulletTimeMode.eBulletTimeBlendIn;
                s_remainingTime = duration;
                s_target = target;
                s_smoothIn = smoothIn;
                s_smoothOut = smoothOut;
                s_tolerance = tolerance;
            }
        }

        public static void ActivateIn(float target, float smooth, float tolerance)
        {
            if (s_mode == BulletTimeMode.eBulletTimeOff)
            {
                s_mode = BulletTimeMode.eBulletTimeBlendIn;
                s_remainingTime = -1.0f;
                s_target = target;
                s_smoothIn = smooth;
                // The blend-out smoothing is left as it was.
                s_tolerance = tolerance;
            }
        }

        public static void ActivateOut(float smooth, float tolerance)
        {
            // A call when Off or already blending out does nothing.
            if (s_mode == BulletTimeMode.eBulletTimeBlendIn || s_mode == BulletTimeMode.eBulletTimeOn)
            {
                s_mode = BulletTimeMode.eBulletTimeBlendOut;
                s_remainingTime = -1.0f;
                s_target = 1.0f;
                s_smoothOut = smooth;
                s_tolerance = tolerance;
            }
        }

        public static void Deactivate()
        {
            // A direct call from BlendIn or On skips the blend-out callback and snaps timeScale to
            // 1 at once.
            if (s_mode == BulletTimeMode.eBulletTimeBlendOut && s_blendOutCallback != null)
            {
                s_blendOutCallback.Invoke();
            }

            s_mode = BulletTimeMode.eBulletTimeOff;
            Time.timeScale = 1.0f;
            Time.fixedDeltaTime = 1.0f / Application.targetFrameRate;
        }
    }
}
