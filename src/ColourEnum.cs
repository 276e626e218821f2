/// <summary>
/// The named colours of ColourReference; each is set from a ColourDefiner entry.
/// </summary>
public enum ColourEnum
{
    BrownColourText,
    SecondLightColourText,
    YellowAccentColour,
    HeartPink,
    UnaffordableRed,
    IncompleteBar,
    CompleteBar,
    ChestItemHighlight,
    CommonRarity,
    UncommonRarity,
    RareRarity,
    EpicRarity,
    LegendaryRarity
}
