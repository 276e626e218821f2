/*
 * Serializable entry pairing a name and ColourEnum with a Unity Color.
 */
using System;
using UnityEngine;

[Serializable]
public class ColourDefiner
{
    public string ValueName;
    public ColourEnum colourName;
    public Color colour;
}
