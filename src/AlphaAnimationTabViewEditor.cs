/*
 * Edits a group's transparency through a text field that shows it as a percentage, where 0 is
 * opaque and 100 is fully transparent; SetMainValue converts the text back into the color's alpha.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AlphaAnimationTabViewEditor : AbstractAnimationTabViewEditor {

    [SerializeField]
    private TMP_InputField InputFieldValueAlpha;

    public override void UpdateUI() {
        base.UpdateUI();
    }
    public override void FreezeTab(bool freeze) {
        base.FreezeTab(freeze);
        InputFieldValueAlpha.interactable = !freeze;
    }
    protected override void UpdateMainValue() {
        // Shows the alpha inverted; for example, alpha 0.25 gives |25 - 100| = 75.
        InputFieldValueAlpha.text = Mathf.RoundToInt(Mathf.Abs(CurrentGroup.m_color.a * 100 - 100)).ToString();
    }

    public override void SetMainValue(string f) {
        float newValue;
        // Text ending in a separator, such as "7.", is not applied yet.
        if (float.TryParse(f, out newValue) && !f.EndsWith(".") && !f.EndsWith(",")) {
            CurrentGroup.m_color = new Color(CurrentGroup.m_color.r, CurrentGroup.m_color.g, CurrentGroup.m_color.b, Mathf.Clamp(Mathf.Abs(newValue - 100) / 100, 0, 1));
        }
        base.SetMainValue(f);
    }

    public void OnValidateAlphaValue(string f) {
        float newValue;
        if (float.TryParse(f, out newValue) && !f.EndsWith(".") && !f.EndsWith(",")) {
            newValue = Mathf.RoundToInt(Mathf.Clamp(newValue, 0, 100));
            SetMainValue(newValue.ToString());
            UpdateMainValue();
        }
    }

    public void OnClickArrowAlphaValue(int i) {
        // Steps the shown percentage by i; for example, 75 with i = 1 gives 76, which is alpha
        // 0.24.
        float newValue = Mathf.RoundToInt(Mathf.Clamp(Mathf.Abs(CurrentGroup.m_color.a * 100 - 100) + i, 0, 100));
        SetMainValue(newValue.ToString());
        UpdateMainValue();
    }
}
