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
  public abstract uint ReadSector(uint sector);
  public abstract void WriteSector(uint sector);
  public abstract void WriteSector(int index, uint sector);
  public virtual void Flush() { }
  public abstract int GetSectorCount();
} // Class ice.SecType
