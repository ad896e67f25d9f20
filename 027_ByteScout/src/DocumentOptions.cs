/// <summary>
/// Holds a SearchScope layout and visible and enabled flags as options that any caller can read but
/// only code inside the assembly can set.
/// </summary>
internal class DocumentOptions {
    private SearchScope layout;
    private bool isVisible;
    private bool isEnabled;

    public SearchScope Layout
    {
        get
        {
            return layout;
        }
        internal set
        {
            layout = value;
        }
    }
    public bool IsVisible
    {
        get
        {
            return isVisible;
        }
        internal set
        {
            isVisible = value;
        }
    }
    public bool IsEnabled
    {
        get
        {
            return isEnabled;
        }
        internal set
        {
            isEnabled = value;
        }
    }
}
