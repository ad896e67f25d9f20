/*
 * Hands the base a store reference, passed through StoreHelper.tht or built from a descriptor's
 * spec.
 */
using System;

internal class StoreAdapter : StoreBuilderBase
{
    public StoreAdapter(StoreReference reference)
      : base((StoreReference) StoreHelper.tht(reference))
    {
    }

    public StoreAdapter(SourceDescriptor descriptor)
      : base(StoreAdapter.Create(descriptor))
    {
    }

    private static StoreReference Create(SourceDescriptor descriptor)
    {
      StoreReference referenceReturn;
      try
      {
        StoreSpec spec = SpecHelper.tjr(descriptor);
        referenceReturn = (StoreReference) new StoreBuilderBase(spec).lib();
      }
      catch (Exception ex)
      {
        // Any failure in building is rethrown as StoreInitException with the caught exception's
        // full text appended to the message.
        throw new StoreInitException(Messages.vvn(174482) + ex.ToString());
      }
      return referenceReturn;
    }
}
