using System;
using UnityEngine;

namespace CosmoLift.Dialogue
{
    /// <summary>
    /// Stores one answer of the junior and the line it leads to.
    /// </summary>
    [Serializable]
    public sealed class DialogueChoice
    {
        [SerializeField] private string text;
        [SerializeField] private bool revealsItem;
        [SerializeField] private int nextLineIndex;

        public string Text => text;
        public bool RevealsItem => revealsItem;
        public int NextLineIndex => nextLineIndex;
    }
}
