/*
 * Builds the read-only result attributes of the Pulse measurement as a list of IDriverAttribute
 * objects for the caller to register. CreateMeasurementResults first makes the unit checkers. It
 * then calls one of three private builders per result, passing a tag, a numeric attribute ID, a
 * display name and a unit checker. All three builders give the same read-only access, update
 * behaviour, Pulse folder and selector map, so results differ only in value type, ID, name and
 * unit. Most metrics appear as a per-pulse array followed by Maximum, Mean, Minimum and
 * StandardDeviation scalars that share the array's display name and unit checker.
 */
using System.Collections.Generic;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal;
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Resources;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using NationalInstruments.InstrumentFramework.RFSigAn;
using NationalInstruments.RFmx.InstrMX;
using NationalInstruments.RFmx.PulseMX;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Pulse.Internal
{
    using AttributeFactory = NationalInstruments.InstrumentFramework.RFmx.RFSigAn.AttributeFactory;

    /// <summary>
    /// MeasurementResults
    /// </summary>
    internal sealed partial class MeasurementResults
    {
        /// <summary>
        /// Defining the pulse measurement folder name.
        /// </summary>
        private const string MeasurementFolder = "Pulse";

        /// <summary>
        /// These are the display names shared by a metric's array and its four statistics. Each
        /// constant is used by exactly five entries in the list below, so changing one renames the
        /// whole group of five attributes at once. Names used by a single entry are written inline
        /// instead: Burst Index, the two peak locations, Pulse Count and Pulse Position Index.
        /// </summary>
        private const string AmplitudeStabilityDisplayName = "Amplitude";
        private const string AverageFrequencyDisplayName = "Average Frequency";
        private const string AverageLevelDisplayName = "Average Level";
        /// <summary>
        /// Average On Level and Average Level are separate metrics with separate tags and IDs. Both
        /// are reported through the dBm checker.
        /// </summary>
        private const string AverageOnLevelDisplayName = "Average On Level";
        private const string AveragePhaseDisplayName = "Average Phase";
        private const string BaseLevelDisplayName = "Base Level";
        /// <summary>
        /// Compression Ratio is given the unitless checker, as are Peak Correlation and the FM
        /// chirp rates. These results carry no unit in their attributes.
        /// </summary>
        private const string CompressionRatioDisplayName = "Compression Ratio";
        private const string DelayDisplayName = "Delay";
        private const string DroopDisplayName = "Droop";
        /// <summary>
        /// Duty Cycle is the only Time result that reports in percent. The other Time results use
        /// the seconds checker.
        /// </summary>
        private const string DutyCycleDisplayName = "Duty Cycle";
        private const string FallTimeDisplayName = "Fall Time";
        private const string FrequencyDeviationDisplayName = "Frequency Deviation";
        private const string FrequencyErrorPeakDisplayName = "Frequency Error Peak";
        private const string FrequencyErrorRMSDisplayName = "Frequency Error RMS";
        private const string MainlobeWidthDisplayName = "Mainlobe Width";
        private const string OvershootDisplayName = "Overshoot";
        private const string PeakCorrelationDisplayName = "Peak Correlation";
        private const string PeakLevelDisplayName = "Peak Level";
        /// <summary>
        /// Peak Sidelobe Level uses the decibels checker rather than dBm, unlike the Level group's
        /// absolute levels.
        /// </summary>
        private const string PeakSidelobeLevelDisplayName = "Peak Sidelobe Level";
        private const string PhaseDeviationDisplayName = "Phase Deviation";
        private const string PhaseErrorPeakDisplayName = "Phase Error Peak";
        private const string PhaseErrorRMSDisplayName = "Phase Error RMS";
        /// <summary>
        /// The stability names are bare words ("Amplitude", "Phase", "Total"). They are told apart
        /// from the other phase and amplitude results only by the Stability segment of their tags
        /// and by their IDs. The phase stability results report in decibels, not degrees.
        /// </summary>
        private const string PhaseStabilityDisplayName = "Phase";
        private const string PulseOffDurationDisplayName = "Pulse Off Duration";
        /// <summary>
        /// The pulse repetition interval is shown under the short name PRI, while its tags spell
        /// out PulseRepetitionInterval.
        /// </summary>
        private const string PulseRepetitionIntervalDisplayName = "PRI";
        /// <summary>
        /// The two pulse-to-pulse groups each get their own unit checker: hertz for the frequency
        /// difference and degrees for the phase difference.
        /// </summary>
        private const string PulseToPulseFrequencyDifferenceDisplayName = "Pulse to Pulse Frequency Difference";
        private const string PulseToPulsePhaseDifferenceDisplayName = "Pulse to Pulse Phase Difference";
        private const string PulseWidthDisplayName = "Pulse Width";
        /// <summary>
        /// Rate and Rate2 label the FM chirp results. Both groups get the unitless checker, so no
        /// unit is attached to either.
        /// </summary>
        private const string RateDisplayName = "Rate";
        private const string Rate2DisplayName = "Rate2";
        private const string RippleDisplayName = "Ripple";
        private const string RiseTimeDisplayName = "Rise Time";
        /// <summary>
        /// Top Level, like Base Level, Peak Level and the two average levels, uses the dBm checker.
        /// Droop, Overshoot and Ripple use the switchable amplitude deviation checker instead.
        /// </summary>
        private const string TopLevelDisplayName = "Top Level";
        private const string TotalStabilityDisplayName = "Total";

        /// <summary>
        /// Maps the two selector keys PulseSignal and PulseResult to 0. This single static instance
        /// is handed to every attribute built below: scalars receive it as signalTypeMap, and
        /// arrays receive it wrapped in a DefaultSelectorStringBuilder. An entry added here
        /// therefore reaches every result at once.
        /// </summary>
        private static readonly Dictionary<string, int> _selectorStringDictionary = new Dictionary<string, int>() { { "PulseSignal", 0 }, { "PulseResult", 0 } };

        /// <summary>
        /// Creates the Pulse results: the per-pulse arrays, and the pulse count and statistics of the results summary.
        /// </summary>
        public static IEnumerable<IDriverAttribute> CreateMeasurementResults()
        {
            // Each checker is created once and shared by many attributes. A
            // DefaultMetricUnitsChecker reports one fixed unit whatever the measurement settings.
            // Here none serves Burst Index, Pulse Count, Pulse Position Index, the FM chirp rates,
            // Compression Ratio and Peak Correlation.
            var none = new DefaultMetricUnitsChecker(Units.None);
            // The dBm checker covers the absolute Level results: Average Level, Average On Level,
            // Base Level, Peak Level and Top Level, each with its statistics.
            var dbm = new DefaultMetricUnitsChecker(Units.Dbm);
            // The decibels checker covers the Stability results, including the three averages, and
            // Peak Sidelobe Level.
            var decibels = new DefaultMetricUnitsChecker(Units.Decibels);
            // The seconds checker covers Fall Time, Pulse Off Duration, PRI, Pulse Width, Rise
            // Time, both peak locations, Delay and Mainlobe Width.
            var seconds = new DefaultMetricUnitsChecker(Units.Seconds);
            // The percentage checker is used only by the Duty Cycle group.
            var percentage = new DefaultMetricUnitsChecker(Units.Percentage);
            // The hertz checker covers Average Frequency, Frequency Deviation, the frequency error
            // RMS and peak groups, and Pulse to Pulse Frequency Difference.
            var hertz = new DefaultMetricUnitsChecker(Units.Hertz);
            // The degrees checker covers Average Phase, Phase Deviation, the phase error RMS and
            // peak groups, and Pulse to Pulse Phase Difference.
            var degrees = new DefaultMetricUnitsChecker(Units.Degrees);
            // Droop, Overshoot and Ripple, with their statistics, take their unit from the setting
            // identified by Pulse_Metrics_AmplitudeDeviationUnit. When that setting holds
            // AmplitudeDeviationUnit.Percentage they report in percent; when it holds Db they
            // report in decibels. The enum members are cast to long to fit the checker's long key
            // type. The setting is named by the tag's ToString form, the same form the builders
            // below pass as tag.
            var amplitudeDeviation = new EnumValueBasedUnitsChecker<long>(
                AttributeTag.Pulse_Metrics_AmplitudeDeviationUnit.ToString(),
                new Dictionary<long, Units>()
                {
                    { (long)AmplitudeDeviationUnit.Percentage, Units.Percentage },
                    { (long)AmplitudeDeviationUnit.Db, Units.Decibels },
                });

            // Entries run in attribute-ID order, each ID one above the previous, from 12589056 for
            // Burst Index to 12589233 for the last Peak Sidelobe Level statistic. Statistic order
            // varies within groups: the FM chirp rates and the frequency and phase error RMS and
            // peak groups list Mean first. Each entry still takes the next ID in list order. Burst
            // Index, Pulse Position Index and both peak locations are arrays without statistics.
            // The three stability averages take their names from Strings. Every call builds a new
            // list of new attribute objects.
            return new List<IDriverAttribute>()
            {
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_BurstIndex, 12589056, "Burst Index", none),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_FMChirp_Rate, 12589057, RateDisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_FMChirp_Rate_Mean, 12589058, RateDisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_FMChirp_Rate_Maximum, 12589059, RateDisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_FMChirp_Rate_Minimum, 12589060, RateDisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_FMChirp_Rate_StandardDeviation, 12589061, RateDisplayName, none),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_FMChirp_Rate2, 12589062, Rate2DisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_FMChirp_Rate2_Mean, 12589063, Rate2DisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_FMChirp_Rate2_Maximum, 12589064, Rate2DisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_FMChirp_Rate2_Minimum, 12589065, Rate2DisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_FMChirp_Rate2_StandardDeviation, 12589066, Rate2DisplayName, none),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_FrequencyAndPhase_AveragePhase, 12589067, AveragePhaseDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_AveragePhase_Maximum, 12589068, AveragePhaseDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_AveragePhase_Mean, 12589069, AveragePhaseDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_AveragePhase_Minimum, 12589070, AveragePhaseDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_AveragePhase_StandardDeviation, 12589071, AveragePhaseDisplayName, degrees),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_FrequencyAndPhase_AverageFrequency, 12589072, AverageFrequencyDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_AverageFrequency_Maximum, 12589073, AverageFrequencyDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_AverageFrequency_Mean, 12589074, AverageFrequencyDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_AverageFrequency_Minimum, 12589075, AverageFrequencyDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_AverageFrequency_StandardDeviation, 12589076, AverageFrequencyDisplayName, hertz),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_FrequencyAndPhase_FrequencyDeviation, 12589077, FrequencyDeviationDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_FrequencyDeviation_Maximum, 12589078, FrequencyDeviationDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_FrequencyDeviation_Mean, 12589079, FrequencyDeviationDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_FrequencyDeviation_Minimum, 12589080, FrequencyDeviationDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_FrequencyDeviation_StandardDeviation, 12589081, FrequencyDeviationDisplayName, hertz),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorRMS, 12589082, FrequencyErrorRMSDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorRMS_Mean, 12589083, FrequencyErrorRMSDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorRMS_Maximum, 12589084, FrequencyErrorRMSDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorRMS_Minimum, 12589085, FrequencyErrorRMSDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorRMS_StandardDeviation, 12589086, FrequencyErrorRMSDisplayName, hertz),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak, 12589087, FrequencyErrorPeakDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak_Mean, 12589088, FrequencyErrorPeakDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak_Maximum, 12589089, FrequencyErrorPeakDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak_Minimum, 12589090, FrequencyErrorPeakDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak_StandardDeviation, 12589091, FrequencyErrorPeakDisplayName, hertz),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak_Location, 12589092, "Frequency Error Peak Location", seconds),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_FrequencyAndPhase_PhaseDeviation, 12589093, PhaseDeviationDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_PhaseDeviation_Maximum, 12589094, PhaseDeviationDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_PhaseDeviation_Mean, 12589095, PhaseDeviationDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_PhaseDeviation_Minimum, 12589096, PhaseDeviationDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_PhaseDeviation_StandardDeviation, 12589097, PhaseDeviationDisplayName, degrees),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorRMS, 12589098, PhaseErrorRMSDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorRMS_Mean, 12589099, PhaseErrorRMSDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorRMS_Maximum, 12589100, PhaseErrorRMSDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorRMS_Minimum, 12589101, PhaseErrorRMSDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorRMS_StandardDeviation, 12589102, PhaseErrorRMSDisplayName, degrees),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak, 12589103, PhaseErrorPeakDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak_Mean, 12589104, PhaseErrorPeakDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak_Maximum, 12589105, PhaseErrorPeakDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak_Minimum, 12589106, PhaseErrorPeakDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak_StandardDeviation, 12589107, PhaseErrorPeakDisplayName, degrees),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak_Location, 12589108, "Phase Error Peak Location", seconds),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulseFrequencyDifference, 12589109, PulseToPulseFrequencyDifferenceDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulseFrequencyDifference_Maximum, 12589110, PulseToPulseFrequencyDifferenceDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulseFrequencyDifference_Mean, 12589111, PulseToPulseFrequencyDifferenceDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulseFrequencyDifference_Minimum, 12589112, PulseToPulseFrequencyDifferenceDisplayName, hertz),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulseFrequencyDifference_StandardDeviation, 12589113, PulseToPulseFrequencyDifferenceDisplayName, hertz),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulsePhaseDifference, 12589114, PulseToPulsePhaseDifferenceDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulsePhaseDifference_Maximum, 12589115, PulseToPulsePhaseDifferenceDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulsePhaseDifference_Mean, 12589116, PulseToPulsePhaseDifferenceDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulsePhaseDifference_Minimum, 12589117, PulseToPulsePhaseDifferenceDisplayName, degrees),
                CreateDoubleResult(AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulsePhaseDifference_StandardDeviation, 12589118, PulseToPulsePhaseDifferenceDisplayName, degrees),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Level_AverageLevel, 12589119, AverageLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_AverageLevel_Maximum, 12589120, AverageLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_AverageLevel_Mean, 12589121, AverageLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_AverageLevel_Minimum, 12589122, AverageLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_AverageLevel_StandardDeviation, 12589123, AverageLevelDisplayName, dbm),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Level_AverageOnLevel, 12589124, AverageOnLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_AverageOnLevel_Maximum, 12589125, AverageOnLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_AverageOnLevel_Mean, 12589126, AverageOnLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_AverageOnLevel_Minimum, 12589127, AverageOnLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_AverageOnLevel_StandardDeviation, 12589128, AverageOnLevelDisplayName, dbm),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Level_BaseLevel, 12589129, BaseLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_BaseLevel_Maximum, 12589130, BaseLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_BaseLevel_Mean, 12589131, BaseLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_BaseLevel_Minimum, 12589132, BaseLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_BaseLevel_StandardDeviation, 12589133, BaseLevelDisplayName, dbm),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Level_Droop, 12589134, DroopDisplayName, amplitudeDeviation),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_Droop_Maximum, 12589135, DroopDisplayName, amplitudeDeviation),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_Droop_Mean, 12589136, DroopDisplayName, amplitudeDeviation),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_Droop_Minimum, 12589137, DroopDisplayName, amplitudeDeviation),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_Droop_StandardDeviation, 12589138, DroopDisplayName, amplitudeDeviation),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Level_Overshoot, 12589139, OvershootDisplayName, amplitudeDeviation),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_Overshoot_Maximum, 12589140, OvershootDisplayName, amplitudeDeviation),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_Overshoot_Mean, 12589141, OvershootDisplayName, amplitudeDeviation),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_Overshoot_Minimum, 12589142, OvershootDisplayName, amplitudeDeviation),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_Overshoot_StandardDeviation, 12589143, OvershootDisplayName, amplitudeDeviation),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Level_PeakLevel, 12589144, PeakLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_PeakLevel_Maximum, 12589145, PeakLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_PeakLevel_Mean, 12589146, PeakLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_PeakLevel_Minimum, 12589147, PeakLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_PeakLevel_StandardDeviation, 12589148, PeakLevelDisplayName, dbm),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Level_Ripple, 12589149, RippleDisplayName, amplitudeDeviation),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_Ripple_Maximum, 12589150, RippleDisplayName, amplitudeDeviation),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_Ripple_Mean, 12589151, RippleDisplayName, amplitudeDeviation),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_Ripple_Minimum, 12589152, RippleDisplayName, amplitudeDeviation),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_Ripple_StandardDeviation, 12589153, RippleDisplayName, amplitudeDeviation),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Level_TopLevel, 12589154, TopLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_TopLevel_Maximum, 12589155, TopLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_TopLevel_Mean, 12589156, TopLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_TopLevel_Minimum, 12589157, TopLevelDisplayName, dbm),
                CreateDoubleResult(AttributeTag.Pulse_Results_Level_TopLevel_StandardDeviation, 12589158, TopLevelDisplayName, dbm),
                CreateIntegerResult(AttributeTag.Pulse_Results_PulseCount, 12589159, "Pulse Count", none),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_PulsePositionIndex, 12589160, "Pulse Position Index", none),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Stability_Amplitude, 12589161, AmplitudeStabilityDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_Stability_Amplitude_Maximum, 12589162, AmplitudeStabilityDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_Stability_Amplitude_Mean, 12589163, AmplitudeStabilityDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_Stability_Amplitude_Minimum, 12589164, AmplitudeStabilityDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_Stability_Amplitude_StandardDeviation, 12589165, AmplitudeStabilityDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_Stability_AverageAmplitude, 12589166, Strings.AverageAmplitudeStability, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_Stability_AveragePhase, 12589167, Strings.AveragePhaseStability, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_Stability_AverageTotal, 12589168, Strings.AverageTotalStability, decibels),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Stability_Phase, 12589169, PhaseStabilityDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_Stability_Phase_Maximum, 12589170, PhaseStabilityDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_Stability_Phase_Mean, 12589171, PhaseStabilityDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_Stability_Phase_Minimum, 12589172, PhaseStabilityDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_Stability_Phase_StandardDeviation, 12589173, PhaseStabilityDisplayName, decibels),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Stability_Total, 12589174, TotalStabilityDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_Stability_Total_Maximum, 12589175, TotalStabilityDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_Stability_Total_Mean, 12589176, TotalStabilityDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_Stability_Total_Minimum, 12589177, TotalStabilityDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_Stability_Total_StandardDeviation, 12589178, TotalStabilityDisplayName, decibels),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Time_DutyCycle, 12589179, DutyCycleDisplayName, percentage),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_DutyCycle_Maximum, 12589180, DutyCycleDisplayName, percentage),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_DutyCycle_Mean, 12589181, DutyCycleDisplayName, percentage),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_DutyCycle_Minimum, 12589182, DutyCycleDisplayName, percentage),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_DutyCycle_StandardDeviation, 12589183, DutyCycleDisplayName, percentage),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Time_FallTime, 12589184, FallTimeDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_FallTime_Maximum, 12589185, FallTimeDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_FallTime_Mean, 12589186, FallTimeDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_FallTime_Minimum, 12589187, FallTimeDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_FallTime_StandardDeviation, 12589188, FallTimeDisplayName, seconds),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Time_PulseOffDuration, 12589189, PulseOffDurationDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_PulseOffDuration_Maximum, 12589190, PulseOffDurationDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_PulseOffDuration_Mean, 12589191, PulseOffDurationDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_PulseOffDuration_Minimum, 12589192, PulseOffDurationDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_PulseOffDuration_StandardDeviation, 12589193, PulseOffDurationDisplayName, seconds),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Time_PulseRepetitionInterval, 12589194, PulseRepetitionIntervalDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_PulseRepetitionInterval_Maximum, 12589195, PulseRepetitionIntervalDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_PulseRepetitionInterval_Mean, 12589196, PulseRepetitionIntervalDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_PulseRepetitionInterval_Minimum, 12589197, PulseRepetitionIntervalDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_PulseRepetitionInterval_StandardDeviation, 12589198, PulseRepetitionIntervalDisplayName, seconds),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Time_PulseWidth, 12589199, PulseWidthDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_PulseWidth_Maximum, 12589200, PulseWidthDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_PulseWidth_Mean, 12589201, PulseWidthDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_PulseWidth_Minimum, 12589202, PulseWidthDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_PulseWidth_StandardDeviation, 12589203, PulseWidthDisplayName, seconds),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_Time_RiseTime, 12589204, RiseTimeDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_RiseTime_Maximum, 12589205, RiseTimeDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_RiseTime_Mean, 12589206, RiseTimeDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_RiseTime_Minimum, 12589207, RiseTimeDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_Time_RiseTime_StandardDeviation, 12589208, RiseTimeDisplayName, seconds),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_TimeSidelobe_CompressionRatio, 12589209, CompressionRatioDisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_CompressionRatio_Maximum, 12589210, CompressionRatioDisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_CompressionRatio_Mean, 12589211, CompressionRatioDisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_CompressionRatio_Minimum, 12589212, CompressionRatioDisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_CompressionRatio_StandardDeviation, 12589213, CompressionRatioDisplayName, none),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_TimeSidelobe_Delay, 12589214, DelayDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_Delay_Maximum, 12589215, DelayDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_Delay_Mean, 12589216, DelayDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_Delay_Minimum, 12589217, DelayDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_Delay_StandardDeviation, 12589218, DelayDisplayName, seconds),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_TimeSidelobe_MainlobeWidth, 12589219, MainlobeWidthDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_MainlobeWidth_Maximum, 12589220, MainlobeWidthDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_MainlobeWidth_Mean, 12589221, MainlobeWidthDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_MainlobeWidth_Minimum, 12589222, MainlobeWidthDisplayName, seconds),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_MainlobeWidth_StandardDeviation, 12589223, MainlobeWidthDisplayName, seconds),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_TimeSidelobe_PeakCorrelation, 12589224, PeakCorrelationDisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_PeakCorrelation_Maximum, 12589225, PeakCorrelationDisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_PeakCorrelation_Mean, 12589226, PeakCorrelationDisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_PeakCorrelation_Minimum, 12589227, PeakCorrelationDisplayName, none),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_PeakCorrelation_StandardDeviation, 12589228, PeakCorrelationDisplayName, none),
                CreateDoubleArrayResult(AttributeTag.Pulse_Results_TimeSidelobe_PeakSidelobeLevel, 12589229, PeakSidelobeLevelDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_PeakSidelobeLevel_Maximum, 12589230, PeakSidelobeLevelDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_PeakSidelobeLevel_Mean, 12589231, PeakSidelobeLevelDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_PeakSidelobeLevel_Minimum, 12589232, PeakSidelobeLevelDisplayName, decibels),
                CreateDoubleResult(AttributeTag.Pulse_Results_TimeSidelobe_PeakSidelobeLevel_StandardDeviation, 12589233, PeakSidelobeLevelDisplayName, decibels)
            };
        }

        /// <summary>
        /// Builds one scalar double result. It is read-only, updated when the fetch changes or the
        /// measurement reconfigures, and kept per instance. Its value starts at NaN, so a result
        /// not yet fetched cannot be mistaken for a measured 0. The range checker spans negative to
        /// positive infinity, so no finite value falls outside it.
        /// </summary>
        private static IDriverAttribute CreateDoubleResult(AttributeTag tag, int attributeId, string name, IUnitsChecker units)
        {
            // AttributeFactory is the alias declared above the class, bound to the RFmx.RFSigAn
            // factory. The bare 6 is passed by position between the range checker and the
            // DigitsOfPrecision formatting mode. The array builder passes the same 6 and mode, so
            // a metric's per-pulse values and its statistics are formatted alike.
            return AttributeFactory.CreateDoubleAttribute(
                attributeAccess: AttributeAccess.ReadOnly,
                updateBehavior: UpdateBehavior.IfFetchChangesOrMeasurementReconfigures,
                attributeId: attributeId,
                signalTypeMap: _selectorStringDictionary,
                perInstance: true,
                isInternalVerification: false,
                attributeName: name,
                tag: tag.ToString(),
                availableFolder: MeasurementFolder,
                availabilityChecker: new DefaultStateChecker(),
                initialValue: double.NaN,
                units: units,
                rangeChecker: new DefaultDoubleRangeChecker(double.NegativeInfinity, double.PositiveInfinity),
                6,
                formattingMode: DoubleFormattingMode.DigitsOfPrecision,
                isClonable: false);
        }

        /// <summary>
        /// Builds one scalar integer result; only Pulse Count uses it. Its access, update
        /// behaviour, selector map, folder and availability checker match CreateDoubleResult. The
        /// value starts at 0 because an integer has no NaN, so before a fetch the count reads the
        /// same as a measurement that found no pulses. The range checker accepts values from 0 up
        /// to long.MaxValue.
        /// </summary>
        private static IDriverAttribute CreateIntegerResult(AttributeTag tag, int attributeId, string name, IUnitsChecker units)
        {
            // Unlike the double builder's factory call, this one passes no precision count and no
            // formatting mode, only the range checker and the clone flag.
            return AttributeFactory.CreateIntegerAttribute(
                attributeAccess: AttributeAccess.ReadOnly,
                updateBehavior: UpdateBehavior.IfFetchChangesOrMeasurementReconfigures,
                attributeId: attributeId,
                signalTypeMap: _selectorStringDictionary,
                perInstance: true,
                isInternalVerification: false,
                attributeName: name,
                tag: tag.ToString(),
                availableFolder: MeasurementFolder,
                availabilityChecker: new DefaultStateChecker(),
                initialValue: 0,
                units: units,
                rangeChecker: new DefaultIntegerRangeChecker(0, long.MaxValue),
                isClonable: false);
        }

        /// <summary>
        /// Builds one per-pulse array result. Unlike the scalar builders, it constructs
        /// DoubleArrayAttribute directly with every argument passed by position. It also wraps the
        /// shared selector map in a DefaultSelectorStringBuilder instead of passing the map itself.
        /// The two false values after the selector builder have no names here, so their meaning has
        /// to be read from the DoubleArrayAttribute constructor before either is changed.
        /// </summary>
        private static IDriverAttribute CreateDoubleArrayResult(AttributeTag tag, int attributeId, string name, IUnitsChecker units)
        {
            // The initial value is an empty array, so an unfetched result has no elements rather
            // than placeholder numbers. The NaN passed after it is a separate argument.
            // NoCoercionStrategy is written with its full namespace, which selects the
            // InstrumentFramework.RFSigAn type over anything of that name under the imported
            // RFmx.RFSigAn namespace. As for the scalars, the range checker spans all doubles.
            return new DoubleArrayAttribute(AttributeAccess.ReadOnly, UpdateBehavior.IfFetchChangesOrMeasurementReconfigures, attributeId, new DefaultSelectorStringBuilder(_selectorStringDictionary), false, false,
                name, tag.ToString(), MeasurementFolder, new DefaultStateChecker(), new double[0], double.NaN, new NationalInstruments.InstrumentFramework.RFSigAn.NoCoercionStrategy(),
                units, new DefaultDoubleRangeChecker(double.NegativeInfinity, double.PositiveInfinity), 6, DoubleFormattingMode.DigitsOfPrecision, false);
        }
    }
}
