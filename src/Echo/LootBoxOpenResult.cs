using UnityEngine;

namespace Echo
{
    /// <summary>
    /// Metadata for a LootBox Open response from the server
    /// </summary>
    public class LootBoxOpenResult
    {
        //simpler than a struct for this use case

        /// <summary>
        /// Reward description returned from the Server
        /// </summary>
        public string reward;

        /// <summary>
        /// The amount of coins earned
        /// </summary>
        public int coinDelta;

        /// <summary>
        /// For DEBUG ONLY... it is showing what the coins were BEFORE
        /// we earned anything
        /// </summary>
        public int baseCoins;

        /// <summary>
        /// Flag indicating the reward is a duplicate
        /// </summary>
        public bool isDupe;
    }
} //ns Echo
