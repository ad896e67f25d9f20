abstract class IAllocationTable
{ // Class ice.SecType
  // Instance fields
  protected IntList table;
  protected int size;

  // Constructors
  protected IAllocationTable()
  { // ice.SecType.SecType
  } // ice.SecType.SecType

  // Methods
  public abstract uint GetNext(uint sector);
  public abstract void SetNext(uint sector);
  public abstract void SetNext(int index, uint sector);
  public abstract void Flush();
  public abstract int GetLength();
} // Class ice.SecType
