/*
 * Shows one dot per story by cloning a hidden template dot, and colours the dot at the active
 * index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryTracker : MonoBehaviour
{
    public List<Image> Dots = new List<Image>();
    public Color HighlightedColour, DefaultColour;
    private Image Dot;

    void Awake()
    {
        Dot = GetComponentInChildren<Image>();
        Dot.gameObject.SetActive(false);
    }

    public void SetLength(int length)
    {
        // Each call appends length new dots to any existing ones.
        for (int i = 0; i < length; i++)
        {
            Image temp = Instantiate(Dot, transform);
            Dots.Add(temp);
            temp.gameObject.SetActive(true);

        }
    }

    public void SetActiveStory(int storyIndex)
    {
        foreach (var i in Dots)
        {
            i.color = DefaultColour;
        }

        // An index past the last dot leaves every dot in the default colour.
        if (storyIndex >= Dots.Count)
        {
            return;
        }

        Dots[storyIndex].color = HighlightedColour;
    }
}
