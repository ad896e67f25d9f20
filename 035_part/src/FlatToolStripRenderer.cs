using System.Windows.Forms;

/// <summary>
/// Tool strips drawn flat: no border under the strip.
/// </summary>
internal class FlatToolStripRenderer : ToolStripSystemRenderer
{
    protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
    {
    }
}
