namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Pulse.Internal
{
    internal sealed partial class MeasurementResults
    {
    }
}
