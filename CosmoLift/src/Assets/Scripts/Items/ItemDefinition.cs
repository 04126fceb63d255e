using UnityEngine;

namespace CosmoLift.Items
{
    /// <summary>
    /// Describes an item that a visitor offers to the junior.
    /// </summary>
    [CreateAssetMenu(
        fileName = "Item",
        menuName = "CosmoLift/Item")]
    public sealed class ItemDefinition : ScriptableObject
    {
        [SerializeField] private string displayName;
        [SerializeField, TextArea(2, 5)] private string description;
        [SerializeField] private Sprite sprite;

        public string DisplayName => displayName;
        public string Description => description;
        public Sprite Sprite => sprite;
    }
}
