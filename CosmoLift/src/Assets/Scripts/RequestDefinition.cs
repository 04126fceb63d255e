/*
 * Holds the authored data for one visitor and exposes it read-only: name and sprite, optional
 * dialogue lines, and a single legacy message that VisitorPrototypeController shows when there are
 * no lines. It also holds the offered item, the correct floor, the two resolution texts and the
 * voice cues.
 */
using System;
using CosmoLift.Audio;
using CosmoLift.Dialogue;
using CosmoLift.Items;
using UnityEngine;

namespace CosmoLift
{
    /// <summary>
    /// Describes the dialogue, target, and result text for one visitor.
    /// </summary>
    [CreateAssetMenu(
        fileName = "Request",
        menuName = "CosmoLift/Visitor Request")]
    public sealed class RequestDefinition : ScriptableObject
    {
        [Header("Visitor")]
        [SerializeField] private string visitorName;
        [SerializeField] private Sprite visitorSprite;

        [Header("Dialogue")]
        [SerializeField] private DialogueLine[] dialogueLines;

        [Header("Legacy message")]
        [SerializeField, TextArea(2, 5)] private string message;

        [Header("Visitor item")]
        [SerializeField] private ItemDefinition offeredItem;

        /// <summary>
        /// VisitorRequestSession throws for a target below 1, so this value must stay at 1 or
        /// higher.
        /// </summary>
        [SerializeField] private int targetFloor = 1;
        /// <summary>
        /// Read only on the legacy message path, where it decides whether the item is revealed
        /// together with the text.
        /// </summary>
        [SerializeField] private bool showItemWithMessage = true;

        [Header("Resolution")]
        [SerializeField, TextArea(2, 5)]
        private string correctResponse = "Верно.";

        [SerializeField, TextArea(2, 5)]
        private string incorrectResponse =
            "Выбран неправильный этаж.";

        [Header("Audio")]
        [SerializeField] private bool hasVoice;

        [SerializeField]
        private AudioCue dialogueVoice;

        [SerializeField]
        private AudioCue correctResponseVoice;

        [SerializeField]
        private AudioCue incorrectResponseVoice;

        public string VisitorName => visitorName;
        public Sprite VisitorSprite => visitorSprite;
        public int TargetFloor => targetFloor;
        public ItemDefinition OfferedItem => offeredItem;
        /// <summary>
        /// A missing array counts as zero lines, so HasDialogue is false and the legacy message
        /// path is taken.
        /// </summary>
        public int DialogueLineCount => dialogueLines?.Length ?? 0;
        public bool HasDialogue => DialogueLineCount > 0;
        public string LegacyMessage => message;
        public bool ShowItemWithMessage => showItemWithMessage;
        public string CorrectResponse => correctResponse;
        public string IncorrectResponse => incorrectResponse;
        public bool HasVoice => hasVoice;
        public AudioCue DialogueVoice => dialogueVoice;
        public AudioCue CorrectResponseVoice => correctResponseVoice;
        public AudioCue IncorrectResponseVoice => incorrectResponseVoice;

        /// <summary>
        /// Throws ArgumentOutOfRangeException outside 0 to count minus one; with three lines, index
        /// 3 throws.
        /// </summary>
        public DialogueLine GetDialogueLine(int index)
        {
            if (index < 0 || index >= DialogueLineCount)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            return dialogueLines[index];
        }
    }
}
