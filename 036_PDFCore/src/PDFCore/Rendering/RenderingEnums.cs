using System;

namespace PDFCore.Rendering
{
    /// <summary>
    /// Where a rendering snapshot comes from: page graphics, a form control or OCR.
    /// </summary>
    internal enum SnapshotSourceType
    {
        PDFGraphic,
        OCR,
        PDFControlTextField,
        PDFControlCheckBox,
        PDFControlRadioBox,
        PDFControlPushButton,
        PDFControlCombobox,
        PDFControlListbox
    }

    /// <summary>
    /// Form field flags (/Ff bits).
    /// </summary>
    [Flags]
    internal enum ControlFlags
    {
        None = 0,
        TextIsMultiline = 1 << 12,
        TextIsPassword = 1 << 13,
        ButtonNoToggleOnOff = 1 << 14,
        IsRadio = 1 << 15,
        IsPushButton = 1 << 16,
        IsCombobox = 1 << 17,
        ComboboxIsEditable = 1 << 18,
        ListSortOptions = 1 << 19,
        TextIsFileSelect = 1 << 20,
        AllowMultiselect = 1 << 21,
        IsDoNotSpellCheck = 1 << 22,
        TextIsDoNotScroll = 1 << 23,
        TextIsComb = 1 << 24,
        TextIsRichText = 1 << 25,
        IsRadiosInUnision = 1 << 25,
        ComboboxCommitOnSelChange = 1 << 26
    }

    /// <summary>
    /// Blend mode names of /BM, parsed by name.
    /// </summary>
    internal enum PDFBlendModes
    {
        Normal, Compatible, Multiply, Screen, Overlay, Darken, Lighten, ColorDodge, ColorBurn,
        HardLight, SoftLight, Difference, Exclusion, Hue, Saturation, Color, Luminosity
    }
}
