/*
 * Declares event handler signatures for change notifications on border style, border effect,
 * choice items, font size, ink lists, point arrays and groups.
 */
namespace Bytescout.PDF
{
    using System;

    internal delegate void ChangedBorderStyleEventHandler(Object sender);

    internal delegate void ChangedBorderEffectEventHandler(Object sender);

    /// <summary>
    /// Unlike most handlers here, this one also receives an AddedChoiceItemEvent argument besides
    /// the sender.
    /// </summary>
    internal delegate void AddedChoiceItemEventHandler(Object sender, AddedChoiceItemEvent e);

    internal delegate void ChangedChoiceItemsEventHandler(Object sender);

    internal delegate void ChangedFontSizeEventHandler(Object sender);

    internal delegate void ChangedInkListEventHandler(Object sender);

    internal delegate void ChangedPointsArrayEventHandler(Object sender);


    internal delegate void ChangeGroupEventHandler(Object sender, ChangeGroupEventArgs e);
}
