/*
 * Turns a numeric amplitude-unit code into the matching RFmx InstrMX power unit with a fixed
 * lookup table: 0 gives Dbm, 1 gives VoltsPeak and 2 gives Watts.
 */
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using NationalInstruments.RFmx.InstrMX;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal
{
    internal sealed class AmplitudeUnitToInstrUnitConverter : IPowerUnitToInstrUnitConverter
    {
        private static readonly IDictionary<long, RFmxInstrMXPowerUnits> _amplitudeUnitToInstrUnitMapping = new Dictionary<long, RFmxInstrMXPowerUnits>()
        {
            { 0L, RFmxInstrMXPowerUnits.Dbm },
            { 1L, RFmxInstrMXPowerUnits.VoltsPeak },
            { 2L, RFmxInstrMXPowerUnits.Watts }
        };

        public RFmxInstrMXPowerUnits ConvertUnit(long powerUnit)
        {
            // Indexing the dictionary throws KeyNotFoundException for any code other than 0, 1 or
            // 2; there is no fallback unit.
            return _amplitudeUnitToInstrUnitMapping[powerUnit];
        }
    }
}
