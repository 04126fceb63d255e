using System;
using UnityEngine;

namespace CosmoLift.Dialogue
{
    /// <summary>
    /// Stores one visitor line and the answers the junior may choose.
    /// </summary>
    [Serializable]
    public sealed class DialogueLine
    {
        [SerializeField, TextArea(2, 5)] private string text;
        [SerializeField] private bool revealsItem;
        [SerializeField] private DialogueChoice[] choices;

        public string Text => text;
        public bool RevealsItem => revealsItem;
        public int ChoiceCount => choices?.Length ?? 0;
        public bool HasChoices => ChoiceCount > 0;

        public DialogueChoice GetChoice(int index)
        {
            if (index < 0 || index >= ChoiceCount)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            return choices[index];
        }
    }
}
