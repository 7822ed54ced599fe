/*
 * Describes how per-pulse array results are laid out for display. A fixed, ordered list of result
 * attribute tags becomes a single unnamed group of tag names. The base formatter supplies the rest
 * of the behaviour. This subclass overrides the grouping and turns on the performant data grid for
 * array results.
 */
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Pulse.Internal
{
    internal sealed class PerPulseMeasurementResultsFormatter : BaseMeasurementResultsFormatter
    {
        /// <summary>
        /// Names are emitted in this order, so reordering entries reorders the group. The entries
        /// cover burst and pulse indices, level, timing, frequency and phase, FM chirp, stability
        /// and time-sidelobe metrics. Each tag is turned into a name with ToString, so the names
        /// are the enum member names exactly as spelled.
        /// </summary>
        private static readonly AttributeTag[] _doubleArrayResultsAttributeTags = new[]
        {
            AttributeTag.Pulse_Results_BurstIndex,
            AttributeTag.Pulse_Results_PulsePositionIndex,
            AttributeTag.Pulse_Results_Level_TopLevel,
            AttributeTag.Pulse_Results_Level_BaseLevel,
            AttributeTag.Pulse_Results_Level_AverageOnLevel,
            AttributeTag.Pulse_Results_Level_PeakLevel,
            AttributeTag.Pulse_Results_Level_AverageLevel,
            AttributeTag.Pulse_Results_Level_Overshoot,
            AttributeTag.Pulse_Results_Level_Droop,
            AttributeTag.Pulse_Results_Level_Ripple,
            AttributeTag.Pulse_Results_Time_RiseTime,
            AttributeTag.Pulse_Results_Time_FallTime,
            AttributeTag.Pulse_Results_Time_PulseWidth,
            AttributeTag.Pulse_Results_Time_PulseOffDuration,
            AttributeTag.Pulse_Results_Time_DutyCycle,
            AttributeTag.Pulse_Results_Time_PulseRepetitionInterval,
            AttributeTag.Pulse_Results_FrequencyAndPhase_AveragePhase,
            AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulsePhaseDifference,
            AttributeTag.Pulse_Results_FrequencyAndPhase_PhaseDeviation,
            AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorRMS,
            AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak,
            AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak_Location,
            AttributeTag.Pulse_Results_FrequencyAndPhase_AverageFrequency,
            AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulseFrequencyDifference,
            AttributeTag.Pulse_Results_FrequencyAndPhase_FrequencyDeviation,
            AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorRMS,
            AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak,
            AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak_Location,
            AttributeTag.Pulse_Results_FMChirp_Rate,
            AttributeTag.Pulse_Results_FMChirp_Rate2,
            AttributeTag.Pulse_Results_Stability_Amplitude,
            AttributeTag.Pulse_Results_Stability_Phase,
            AttributeTag.Pulse_Results_Stability_Total,
            AttributeTag.Pulse_Results_TimeSidelobe_MainlobeWidth,
            AttributeTag.Pulse_Results_TimeSidelobe_Delay,
            AttributeTag.Pulse_Results_TimeSidelobe_PeakSidelobeLevel,
            AttributeTag.Pulse_Results_TimeSidelobe_CompressionRatio,
            AttributeTag.Pulse_Results_TimeSidelobe_PeakCorrelation
        };

        public PerPulseMeasurementResultsFormatter() : base()
        {
        }

        /// <summary>
        /// Always true, so this formatter's array results are asked for in the performant data grid
        /// rather than the ordinary one.
        /// </summary>
        public override bool UsePerformantDataGridForArrayResults
        {
            get { return true; }
        }

        public override IReadOnlyDictionary<string, IEnumerable<string>> GetResultGroupings()
        {
            // A new dictionary is built on every call. It has a single entry keyed by the empty
            // string that holds every tag name. ToArray makes the names concrete, so callers do
            // not re-run the Select when they enumerate them. For example,
            // Pulse_Results_BurstIndex becomes the string "Pulse_Results_BurstIndex".
            return new Dictionary<string, IEnumerable<string>>()
            {
                { string.Empty, _doubleArrayResultsAttributeTags.Select(row => row.ToString()).ToArray() }
            };
        }
    }
}
