/*
 * Extends SpeechBubble with two string arrays, unused within this class.
 */
using UnityEngine;

public class SpeechBubbleHerbalist : SpeechBubble
{
    public string[] textWithoutMask;
    public string[] textsWithMask;
}
