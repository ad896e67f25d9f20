/*
 * Abstract layer over Color that adds no members and only forwards construction to the base.
 */
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public abstract class DeviceColor : Color
  {
    protected DeviceColor()
      : base()
    { }
  }
}
