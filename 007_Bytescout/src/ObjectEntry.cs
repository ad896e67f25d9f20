/// <summary>
/// Holds one cross-reference slot: a kind byte, two integers whose use depends on the kind, and the
/// value once it is loaded. The two-integer constructor sets kind 1, and CrossRefBuilder treats
/// kind 2 as an object held in an object stream named by StreamNumber. ToString returns the loaded
/// value's text, or an empty string before loading.
/// </summary>
class ObjectEntry {
  private byte entryKind;
  private int streamNumber;
  private int streamIndex;
  private IChainNode value;

  public byte EntryKind {
    get {
      return entryKind;
    }

    set {
      entryKind = value;
    }
  }

  public int StreamNumber {
    get {
      return streamNumber;
    }

    set {
      streamNumber = value;
    }
  }

  public int StreamIndex {
    get {
      return streamIndex;
    }

    set {
      streamIndex = value;
    }
  }

  public IChainNode Value {
    get {
      return this.value;
    }

    set {
      this.value = value;
    }
  }

  public ObjectEntry(int number, int index) {
    streamNumber = number;
    streamIndex = index;
    entryKind = 1;
  }

  public ObjectEntry(byte kind, int number, int index) {
    entryKind = kind;
    streamNumber = number;
    streamIndex = index;
  }

  public override string ToString() {
    if(value != null)
      return value.ToString();

    return "";
  }
}
