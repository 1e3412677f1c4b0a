// Stand-in for the ThunderAndLightning asset's bolt script (the asset is not available here): a bolt keeps its
// parameters and rotation, waits its delay, lives its lifetime, then is gone; a gone bolt compares equal to null.
// No geometry is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    public class LightningBoltParameters
    {
        public Vector3 Start;
        public Vector3 End;
        public int Generations;
        public float LifeTime;
        public float Delay;
        public float ChaosFactor;
        public float TrunkWidth;
        public float GlowIntensity;
        public float GlowWidthMultiplier;
        public float Forkedness;
        public System.Random Random;
        public float FadePercent;
        public float GrowthMultiplier;
    }

    public class LightningBolt
    {
        internal LightningBolt(LightningBoltParameters parameters) { Parameters = parameters; }

        public LightningBoltParameters Parameters { get; private set; }
        public Quaternion Rotation { get; private set; } = Quaternion.identity;
        internal float Elapsed;
        internal bool IsGone;

        public void SetRotation(Quaternion rotation) { Rotation = rotation; }

        static bool IsNull(LightningBolt b) { return ReferenceEquals(b, null) || b.IsGone; }
        public static bool operator ==(LightningBolt a, LightningBolt b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(LightningBolt a, LightningBolt b) { return !(a == b); }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && IsGone); }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public class LightningBoltScript : MonoBehaviour
    {
        readonly List<LightningBolt> m_bolts = new List<LightningBolt>();

        public LightningBolt CreateLightningBolt(LightningBoltParameters p)
        {
            LightningBolt bolt = new LightningBolt(p);
            m_bolts.Add(bolt);
            return bolt;
        }

        public void DestroyBolt(LightningBolt bolt)
        {
            if (ReferenceEquals(bolt, null)) return;
            bolt.IsGone = true;
            m_bolts.Remove(bolt);
        }

        void Update()
        {
            foreach (LightningBolt bolt in m_bolts.ToArray())
            {
                bolt.Elapsed += Time.deltaTime;
                if (bolt.Elapsed >= bolt.Parameters.Delay + bolt.Parameters.LifeTime) DestroyBolt(bolt);
            }
        }
    }
}
