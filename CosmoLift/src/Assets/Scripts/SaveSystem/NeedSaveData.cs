using System;

namespace CosmoLift.SaveSystem
{
    /// <summary>
    /// Stores the persistent progress fields of one life need.
    /// </summary>
    [Serializable]
    public sealed class NeedSaveData
    {
        /// <summary>
        /// Identifies the need that currentCells belongs to.
        /// </summary>
        public string id;
        public int currentCells;
    }
}
