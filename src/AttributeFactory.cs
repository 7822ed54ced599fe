using NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse
{
    /// <summary>
    /// Defines a collection of methods that creates shared attributes in RFmx Pulse models.
    /// </summary>
    public static class AttributeFactory
    {
        /// <summary>
        /// Creates the RFmx Pulse's Pulse Index attribute.
        /// </summary>
        public static IRFmxAttribute CreatePulseIndexAttribute(string tag, NationalInstruments.InstrumentFramework.RFSigAn.IDriverAttribute pulseCountAttribute)
        {
            // Each call builds a new attribute, and nothing is cached. Tag and pulseCountAttribute
            // are passed to the constructor unchecked, nulls included.
            return new PulseIndexAttribute(tag, pulseCountAttribute);
        }
    }
}
