using NationalInstruments.Controls;
using NationalInstruments.Core;
using NationalInstruments.Dfa;
using NationalInstruments.Measurements;
using NationalInstruments.RFmx.InstrMX;
using NationalInstruments.RFmx.PulseMX;
using NationalInstruments.RFSigAn.Common;
using NationalInstruments.RFSigAn.SpecAn;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Pulse.Internal
{
    /// <summary>
    /// MeasurementResults
    /// </summary>
    internal sealed partial class MeasurementResults
    {
        /// <summary>
        /// Defining the pulse measurement folder name.
        /// </summary>
        private const string MeasurementFolder = "Pulse";
    }
}
