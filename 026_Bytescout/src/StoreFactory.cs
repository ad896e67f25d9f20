/*
 * Produces a store handle for the StoreBuilder base from an existing reference passed through
 * StoreHelper.tht, a raw source, or a descriptor. The raw source path creates a session and builds
 * from a reference the source returns or, failing that, from a spec.
 */
using System;

internal class StoreFactory : StoreBuilder
{
    public StoreFactory(StoreReference reference)
      : base((StoreHandle) StoreHelper.tht(reference))
    {
    }

    public StoreFactory(RawSource source)
      : base(StoreFactory.Create(source))
    {
    }

    public StoreFactory(SourceDescriptor descriptor)
      : base(StoreFactory.Create(descriptor))
    {
    }

    private static StoreHandle Create(RawSource source)
    {
      StoreHandle handleReturn;
      try
      {
        Session session = new Session(SessionHelper.tia(source));
        StoreReference reference = null;
        // The source is asked for a reference only when zma is 3; a null result falls back to the
        // spec.
        if (source.zma == 3)
          reference = source.__nd3bff2f46df9d97c71c9e1e2(StoreKind.ocz);
        if (reference != null)
        {
          StoreReference objB = (StoreReference) StoreHelper.tht(reference);
          handleReturn = (StoreHandle) new StoreBuilder(objB.lio(), new Options(session), source.zmb).lib();
        }
        else
        {
          StoreSpec spec = SpecHelper.tjr(source.__n8422fac9aaf38f0d72410eea());
          handleReturn = (StoreHandle) new StoreBuilder(spec, new Options(session), source.zmb).lib();
        }
      }
      catch (Exception ex)
      {
        // Wraps failures keeping the inner exception, unlike the descriptor path, which appends
        // the cause's text instead.
        throw new StoreInitException(Messages.vvn(174421), ex);
      }
      return handleReturn;
    }

    private static StoreHandle Create(SourceDescriptor descriptor)
    {
      StoreHandle handleReturn;
      try
      {
        StoreSpec spec = SpecHelper.tjr(descriptor);
        handleReturn = (StoreHandle) new StoreBuilder(spec).lib();
      }
      catch (Exception ex)
      {
        throw new StoreCreateException(Messages.vvn(174462) + ex.ToString());
      }
      return handleReturn;
    }
}
