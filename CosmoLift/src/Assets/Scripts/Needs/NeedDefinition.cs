using UnityEngine;

namespace CosmoLift.Needs
{
    /// <summary>
    /// Describes one life need that the junior pays for at night.
    /// </summary>
    [CreateAssetMenu(
        fileName = "Need",
        menuName = "CosmoLift/Need")]
    public sealed class NeedDefinition : ScriptableObject
    {
        [SerializeField] private string saveId;
        [SerializeField] private string displayName;
        [SerializeField, Min(0)] private int dailyCost = 5;
        [SerializeField, Min(1)] private int cellCount = 3;

        public string SaveId => saveId;
        public string DisplayName => displayName;
        public int DailyCost => dailyCost;
        public int CellCount => cellCount;
    }
}
