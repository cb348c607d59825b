/*
 * Shows one emoticon or one hourglass phase inside a bubble, activating the bubble and hiding the
 * other images.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIEmoteBubble : MonoBehaviour
{

    /// <summary>
    /// Except for Hourglass, each value's position must match its image's index in _EmoticonImages.
    /// </summary>
    public enum Emotion
    {
        Happy,
        Sad,
        Love,
        Cry,
        Angry,
        Sleepy,
        Meh,
        Spicy,
        Hourglass
    }

    [SerializeField]
    private GameObject[] _EmoticonImages;
    [SerializeField]
    private GameObject[] _HourglassPhases;

    public void SetEmotion(Emotion newEmotion, float inTimeToShow)
    {
        gameObject.SetActive(true);

        for (int i = 0; i < _EmoticonImages.Length; i++)
        {
            _EmoticonImages[i].SetActive(false);
        }

        // Hourglass leaves every emoticon hidden. Its phases are chosen separately through
        // SetHourglassPhase.
        if(newEmotion != Emotion.Hourglass)
        {
            _EmoticonImages[(int)newEmotion].SetActive(true);
        }
    }

    IEnumerator TurnOffBubble(float inTimeToShow)
    {
        yield return new WaitForSeconds(inTimeToShow);
        gameObject.SetActive(false);
    }

    public void SetHourglassPhase(int phaseNum)
    {

        for (int i = 0; i < _HourglassPhases.Length; i++)
        {
            _HourglassPhases[i].SetActive(false);
        }
        // phaseNum must be a valid index into _HourglassPhases.
        _HourglassPhases[phaseNum].SetActive(true);
    }

    
}
