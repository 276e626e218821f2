/*
 * Adds a drop shadow to a TextMesh. Awake creates a second TextMesh on a new child object, copies
 * the base text's settings into it, then offsets it and pushes it behind. The Set methods keep
 * text and colours in step afterwards, but other base settings are copied only once, in Awake.
 */
using UnityEngine;

public class ShadowedTextMesh : MonoBehaviour {

    [HideInInspector]
    public Color BaseColor;

    public Color ShadowColor;
    /// <summary>
    /// The shadow's local offset under the base text; the default moves it slightly left and down.
    /// </summary>
    public Vector2 ShadowTextOffset = new Vector2(-0.15f, -0.15f);
    
    TextMesh _baseText;
    TextMesh _shadowText;

    void Awake() {
        //cache the base text mesh
        _baseText = GetComponent<TextMesh>();
        var go = new GameObject("ShadowText");
        _shadowText = go.AddComponent<TextMesh>();

        // Copies the base settings, colour included; the shadow colour set below then replaces
        // that colour.
        RefreshShadowText();
        
        // Captures the base colour after the shadow exists, so BaseColor starts as the text's own
        // colour rather than any value set in the Inspector.
        BaseColor = _baseText.color;

        //now that _baseText got assigned, setup the shadow text
        _shadowText.transform.SetParent(_baseText.transform);
        //initially, make the shadow text match the base text
        _shadowText.text = _baseText.text;
        _shadowText.color = ShadowColor;
        // Position and scale are set after parenting, so the shadow's placement does not depend on
        // where the new object was created.
        _shadowText.transform.localPosition = ShadowTextOffset;
        _shadowText.transform.localScale = Vector3.one;
    }

    // Use this for initialization
    void Start() {
    }

    public void SetText(string newText) {
        // Both meshes always get the same string, which keeps the shadow matching the visible
        // text.
        _shadowText.text = _baseText.text = newText;
    }

    public void SetBaseColor(Color newColor) {
        _baseText.color = BaseColor = newColor;
    }

    public void SetShadowColor(Color newColor) {
        _shadowText.color = ShadowColor = newColor;
    }

    public void SetShadowFont(Font f) {
        _shadowText.font = f;

        var _shadowRenderer = _shadowText.GetComponentInChildren<MeshRenderer>();
        // The renderer material is switched to the new font's material so the shadow draws with
        // that font's glyph texture.
        _shadowRenderer.material = _shadowText.font.material;
        
    }

    public void SetShadowFontMaterial(Material m) {
        _shadowText.font.material = m;
    }

    void RefreshShadowText() {
        _shadowText.color = _baseText.color;
        _shadowText.alignment = _baseText.alignment;
        _shadowText.anchor = _baseText.anchor;
        _shadowText.characterSize = _baseText.characterSize;
        _shadowText.font = _baseText.font;
        _shadowText.fontSize = _baseText.fontSize;
        _shadowText.fontStyle = _baseText.fontStyle;
        _shadowText.lineSpacing = _baseText.lineSpacing;
        _shadowText.offsetZ = _baseText.offsetZ;
        _shadowText.richText = _baseText.richText;
        _shadowText.tabSize = _baseText.tabSize;
        _shadowText.offsetZ += 1; //shadow needs to be placed behind

        // The shadow renderer takes the base renderer's sorting layer, so both draw in one layer
        // and the Z offset separates them.
        _shadowText.GetComponent<MeshRenderer>().sortingLayerName = GetComponent<MeshRenderer>().sortingLayerName;

        var _shadowRenderer = _shadowText.GetComponentInChildren<MeshRenderer>();
        _shadowRenderer.material = _baseText.font.material;
    }

}
