/*
 * Shared base for the converters: StatusChanged carries detail progress text, StepStatusChanged
 * carries the current phase, and the fields hold the page count and the single-page choice that
 * the derived converters set.
 */
namespace PDF2XLAutoconverter
{
    public abstract class BaseConverter
    {
        public delegate void StatusChangedHandler(object sender, StatusChangedArgs args);

        public event StatusChangedHandler StatusChanged;

        protected virtual void OnStatusChanged(StatusChangedArgs args) => StatusChanged?.Invoke(this, args);

        public delegate void StepStatusChangedHandler(object sender, StatusChangedArgs args);

        public event StepStatusChangedHandler StepStatusChanged;

        protected virtual void OnStepStatusChanged(StatusChangedArgs args) => StepStatusChanged?.Invoke(this, args);

        protected int PageCount;

        public bool Interactive;

        public bool SinglePage;
    }
}
