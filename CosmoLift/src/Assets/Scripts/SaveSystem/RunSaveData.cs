using System;

namespace CosmoLift.SaveSystem
{
    /// <summary>
    /// Stores the persistent fields of the current run.
    /// </summary>
    [Serializable]
    public sealed class RunSaveData
    {
        public int version;
        public int currentDay;
        public int balance;
        public bool waitingForPayment;
        public NeedSaveData[] needs;
    }
}
