/// <summary>
/// Stores a threshold level and a mode, and each property setter checks the enum's underlying
/// integer against a fixed range before storing it.
/// </summary>
internal class LevelSettings
{
  private ThresholdLevel level;
  private ModeLevel mode;
  public ThresholdLevel Level
  {
    get
    {
      return level;
    }
    set
    {
      // Only underlying values 0 through 3 pass; for example, (ThresholdLevel)4 throws and the
      // stored level stays unchanged.
      if ((int)value < 0 || (int)value > 3)
        throw new System.ArgumentOutOfRangeException(ResourceKeys.GetString("", 62625));
      level = value;
    }
  }

  public ModeLevel Mode
  {
    get
    {
      return mode;
    }
    set
    {
      // Only underlying values 0 and 1 are accepted here.
      if ((int)value < 0 || (int)value > 1)
        throw new System.ArgumentOutOfRangeException(ResourceKeys.GetString("", 61090));
      mode = value;
    }
  }
}
