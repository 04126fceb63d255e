using UnityEngine;

namespace CosmoLift.Handbook
{
    /// <summary>
    /// Describes one page of the junior's handbook.
    /// </summary>
    [CreateAssetMenu(
        fileName = "HandbookPage",
        menuName = "CosmoLift/Handbook Page")]
    public sealed class HandbookPageDefinition : ScriptableObject
    {
        [SerializeField] private string title;
        [SerializeField, TextArea(4, 10)] private string description;
        [SerializeField] private Sprite illustration;

        public string Title => title;
        public string Description => description;
        public Sprite Illustration => illustration;
    }
}
