/*
 * Serializable step data: a title and multi-line description set in the Inspector, exposed
 * read-only.
 */
using System;
using UnityEngine;

namespace CosmoLift.Tutorial
{
    [Serializable]
    public sealed class TutorialStep
    {
        [SerializeField] private string title;
        [SerializeField] [TextArea(4, 10)] private string description;

        public string Title => title;
        public string Description => description;
    }
}
