/*
 * Arranges pulse measurement results for display. It sets which result attributes belong to which
 * named group, which groups split further into statistic subgroups, and what display name each
 * attribute carries inside a subgroup. Every attribute identifier is the member name of an
 * AttributeTag value, produced with ToString, so the strings in the group arrays and in the
 * subgroup lists match exactly. GetResultGroupings hands out the group-to-identifier map, and
 * GetSubgroups tells a caller whether a group splits into Mean, Minimum, Maximum and Standard
 * Deviation. GetAttributeIdentifierAndDisplayNamePairsForSubGroup resolves one of those subgroup
 * names against a static dictionary. All tables are static fields, built once when the type is
 * first used, and the class keeps no per-instance state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using ResultsGroups = System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<(string attributeID, string name)>>;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Pulse.Internal
{
    /// <summary>
    /// Every member reads only the static tables below, so any number of instances behave
    /// identically. The three overrides supply this measurement's tables to
    /// BaseMeasurementResultsFormatter. The subgroup lookup itself goes to the inherited
    /// two-argument overload, which receives _subGroupDictionary.
    /// </summary>
    internal sealed class MeasurementResultsFormatter : BaseMeasurementResultsFormatter
    {
        /// <summary>
        /// Group names serve as the keys of the dictionary that GetResultGroupings returns and as
        /// the values GetSubgroups compares against, so a rename here changes the identifier
        /// callers must pass back. The comparison is exact and case-sensitive: "level" or "Level "
        /// would not be recognised as this group.
        /// </summary>
        private const string LevelGroup = "Level";
        private const string TimeGroup = "Time";
        private const string FrequencyAndPhaseGroup = "Frequency and Phase";
        /// <summary>
        /// Average Stability is a group of its own, but its three attributes have no Mean, Minimum,
        /// Maximum or Standard Deviation variants. The group is left out of
        /// _groupsSupportingSubgroups, so GetSubgroups returns an empty sequence for it, while
        /// Stability below does get the four statistic subgroups.
        /// </summary>
        private const string AverageStabilityGroup = "Average Stability";
        private const string StabilityGroup = "Stability";
        private const string FMChirpGroup = "FM Chirp";
        private const string TimeSidelobeGroup = "Time Sidelobe";
        /// <summary>
        /// The four subgroup names are used twice: as the values GetSubgroups returns and as the
        /// keys of _subGroupDictionary. A name handed out by one must be found in the other
        /// character for character, which holds as long as both places use these constants.
        /// </summary>
        private const string MeanSubgroup = "Mean";
        private const string MinimumSubgroup = "Minimum";
        private const string MaximumSubgroup = "Maximum";
        private const string StandardDeviationSubgroup = "Standard Deviation";
        /// <summary>
        /// Display names are shared across the four subgroup lists. For example, "Average Level"
        /// labels the Mean, Minimum, Maximum and Standard Deviation tags alike, and only the
        /// attribute identifier in each pair tells which statistic a row holds. Within any one
        /// subgroup list each display name is distinct.
        /// </summary>
        private const string AverageLevelDisplayName = "Average Level";
        private const string AverageOnLevelDisplayName = "Average On Level";
        private const string BaseLevelDisplayName = "Base Level";
        private const string DroopDisplayName = "Droop";
        private const string OvershootDisplayName = "Overshoot";
        private const string PeakLevelDisplayName = "Peak Level";
        private const string RippleDisplayName = "Ripple";
        private const string TopLevelDisplayName = "Top Level";
        private const string DutyCycleDisplayName = "Duty Cycle";
        private const string FallTimeDisplayName = "Fall Time";
        private const string PulseOffDurationDisplayName = "Pulse Off Duration";
        /// <summary>
        /// This is the one display name written in abbreviated form. It is paired with the
        /// PulseRepetitionInterval tags of the Time group in all four subgroup lists.
        /// </summary>
        private const string PulseRepetitionIntervalDisplayName = "PRI";
        private const string PulseWidthDisplayName = "Pulse Width";
        private const string RiseTimeDisplayName = "Rise Time";
        private const string AveragePhaseDisplayName = "Average Phase";
        private const string PulseToPulsePhaseDifferenceDisplayName = "Pulse to Pulse Phase Difference";
        private const string PhaseDeviationDisplayName = "Phase Deviation";
        private const string AverageFrequencyDisplayName = "Average Frequency";
        private const string PulseToPulseFrequencyDifferenceDisplayName = "Pulse to Pulse Frequency Difference";
        private const string FrequencyDeviationDisplayName = "Frequency Deviation";
        /// <summary>
        /// The three stability names are single words and pair only with Stability tags. "Phase"
        /// here stays distinct from "Average Phase", which labels the frequency-and-phase
        /// attribute, so a subgroup list holding both still has unique display names.
        /// </summary>
        private const string AmplitudeStabilityDisplayName = "Amplitude";
        private const string PhaseStabilityDisplayName = "Phase";
        private const string TotalStabilityDisplayName = "Total";
        private const string PhaseErrorRMSDisplayName = "Phase Error RMS";
        private const string PhaseErrorPeakDisplayName = "Phase Error Peak";
        private const string FrequencyErrorRMSDisplayName = "Frequency Error RMS";
        private const string FrequencyErrorPeakDisplayName = "Frequency Error Peak";
        /// <summary>
        /// Rate and Rate2 pair with the two FM chirp quantities in every subgroup list; no
        /// group-level table uses display names.
        /// </summary>
        private const string RateDisplayName = "Rate";
        private const string Rate2DisplayName = "Rate2";
        private const string MainlobeWidthDisplayName = "Mainlobe Width";
        private const string DelayDisplayName = "Delay";
        private const string PeakSidelobeLevelDisplayName = "Peak Sidelobe Level";
        private const string CompressionRatioDisplayName = "Compression Ratio";
        private const string PeakCorrelationDisplayName = "Peak Correlation";

        /// <summary>
        /// Level group. Each of eight level quantities is listed with its Mean, Maximum, Minimum
        /// and Standard Deviation tag, for 32 entries. GetResultGroupings reports identifiers in
        /// this order. That differs from the Mean, Minimum, Maximum, Standard Deviation order of
        /// _subgroups, which is the order GetSubgroups returns.
        /// </summary>
        private static readonly AttributeTag[] _levelAttributeTags =
           {
                AttributeTag.Pulse_Results_Level_TopLevel_Mean,
                AttributeTag.Pulse_Results_Level_TopLevel_Maximum,
                AttributeTag.Pulse_Results_Level_TopLevel_Minimum,
                AttributeTag.Pulse_Results_Level_TopLevel_StandardDeviation,
                AttributeTag.Pulse_Results_Level_BaseLevel_Mean,
                AttributeTag.Pulse_Results_Level_BaseLevel_Maximum,
                AttributeTag.Pulse_Results_Level_BaseLevel_Minimum,
                AttributeTag.Pulse_Results_Level_BaseLevel_StandardDeviation,
                AttributeTag.Pulse_Results_Level_AverageOnLevel_Mean,
                AttributeTag.Pulse_Results_Level_AverageOnLevel_Maximum,
                AttributeTag.Pulse_Results_Level_AverageOnLevel_Minimum,
                AttributeTag.Pulse_Results_Level_AverageOnLevel_StandardDeviation,
                AttributeTag.Pulse_Results_Level_PeakLevel_Mean,
                AttributeTag.Pulse_Results_Level_PeakLevel_Maximum,
                AttributeTag.Pulse_Results_Level_PeakLevel_Minimum,
                AttributeTag.Pulse_Results_Level_PeakLevel_StandardDeviation,
                AttributeTag.Pulse_Results_Level_AverageLevel_Mean,
                AttributeTag.Pulse_Results_Level_AverageLevel_Maximum,
                AttributeTag.Pulse_Results_Level_AverageLevel_Minimum,
                AttributeTag.Pulse_Results_Level_AverageLevel_StandardDeviation,
                AttributeTag.Pulse_Results_Level_Overshoot_Mean,
                AttributeTag.Pulse_Results_Level_Overshoot_Maximum,
                AttributeTag.Pulse_Results_Level_Overshoot_Minimum,
                AttributeTag.Pulse_Results_Level_Overshoot_StandardDeviation,
                AttributeTag.Pulse_Results_Level_Droop_Mean,
                AttributeTag.Pulse_Results_Level_Droop_Maximum,
                AttributeTag.Pulse_Results_Level_Droop_Minimum,
                AttributeTag.Pulse_Results_Level_Droop_StandardDeviation,
                AttributeTag.Pulse_Results_Level_Ripple_Mean,
                AttributeTag.Pulse_Results_Level_Ripple_Maximum,
                AttributeTag.Pulse_Results_Level_Ripple_Minimum,
                AttributeTag.Pulse_Results_Level_Ripple_StandardDeviation,
           };
        /// <summary>
        /// Time group. It covers six quantities with four statistic tags each, for 24 entries, in
        /// the same Mean, Maximum, Minimum, Standard Deviation pattern as the Level table.
        /// </summary>
        private static readonly AttributeTag[] _timeAttributeTags =
          {
                //Time
                AttributeTag.Pulse_Results_Time_RiseTime_Mean,
                AttributeTag.Pulse_Results_Time_RiseTime_Maximum,
                AttributeTag.Pulse_Results_Time_RiseTime_Minimum,
                AttributeTag.Pulse_Results_Time_RiseTime_StandardDeviation,
                AttributeTag.Pulse_Results_Time_FallTime_Mean,
                AttributeTag.Pulse_Results_Time_FallTime_Maximum,
                AttributeTag.Pulse_Results_Time_FallTime_Minimum,
                AttributeTag.Pulse_Results_Time_FallTime_StandardDeviation,
                AttributeTag.Pulse_Results_Time_PulseWidth_Mean,
                AttributeTag.Pulse_Results_Time_PulseWidth_Maximum,
                AttributeTag.Pulse_Results_Time_PulseWidth_Minimum,
                AttributeTag.Pulse_Results_Time_PulseWidth_StandardDeviation,
                AttributeTag.Pulse_Results_Time_PulseOffDuration_Mean,
                AttributeTag.Pulse_Results_Time_PulseOffDuration_Maximum,
                AttributeTag.Pulse_Results_Time_PulseOffDuration_Minimum,
                AttributeTag.Pulse_Results_Time_PulseOffDuration_StandardDeviation,
                AttributeTag.Pulse_Results_Time_DutyCycle_Mean,
                AttributeTag.Pulse_Results_Time_DutyCycle_Maximum,
                AttributeTag.Pulse_Results_Time_DutyCycle_Minimum,
                AttributeTag.Pulse_Results_Time_DutyCycle_StandardDeviation,
                AttributeTag.Pulse_Results_Time_PulseRepetitionInterval_Mean,
                AttributeTag.Pulse_Results_Time_PulseRepetitionInterval_Maximum,
                AttributeTag.Pulse_Results_Time_PulseRepetitionInterval_Minimum,
                AttributeTag.Pulse_Results_Time_PulseRepetitionInterval_StandardDeviation,                                                                 
           };
        /// <summary>
        /// Frequency and Phase group. It covers five phase quantities followed by five frequency
        /// quantities, four tags each, for 40 entries. Some members spell the group part
        /// FrequencyandPhase. Because identifiers come from ToString, that exact spelling is the
        /// string callers receive and must match.
        /// </summary>
        private static readonly AttributeTag[] _frequencyAndPhaseAttributeTags =
         {
                //Phase
                AttributeTag.Pulse_Results_FrequencyAndPhase_AveragePhase_Mean,
                AttributeTag.Pulse_Results_FrequencyAndPhase_AveragePhase_Maximum,
                AttributeTag.Pulse_Results_FrequencyAndPhase_AveragePhase_Minimum,
                AttributeTag.Pulse_Results_FrequencyAndPhase_AveragePhase_StandardDeviation,
                AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulsePhaseDifference_Mean,
                AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulsePhaseDifference_Maximum,
                AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulsePhaseDifference_Minimum,
                AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulsePhaseDifference_StandardDeviation,
                AttributeTag.Pulse_Results_FrequencyAndPhase_PhaseDeviation_Mean,
                AttributeTag.Pulse_Results_FrequencyAndPhase_PhaseDeviation_Maximum,
                AttributeTag.Pulse_Results_FrequencyAndPhase_PhaseDeviation_Minimum,
                AttributeTag.Pulse_Results_FrequencyAndPhase_PhaseDeviation_StandardDeviation,
                AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorRMS_Mean,
                AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorRMS_Maximum,
                AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorRMS_Minimum,
                AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorRMS_StandardDeviation,
                AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak_Mean,
                AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak_Maximum,
                AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak_Minimum,
                AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak_StandardDeviation,
                //Frequency
                AttributeTag.Pulse_Results_FrequencyAndPhase_AverageFrequency_Mean,
                AttributeTag.Pulse_Results_FrequencyAndPhase_AverageFrequency_Maximum,
                AttributeTag.Pulse_Results_FrequencyAndPhase_AverageFrequency_Minimum,
                AttributeTag.Pulse_Results_FrequencyAndPhase_AverageFrequency_StandardDeviation,
                AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulseFrequencyDifference_Mean,
                AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulseFrequencyDifference_Maximum,
                AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulseFrequencyDifference_Minimum,
                AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulseFrequencyDifference_StandardDeviation,
                AttributeTag.Pulse_Results_FrequencyAndPhase_FrequencyDeviation_Mean,
                AttributeTag.Pulse_Results_FrequencyAndPhase_FrequencyDeviation_Maximum,
                AttributeTag.Pulse_Results_FrequencyAndPhase_FrequencyDeviation_Minimum,
                AttributeTag.Pulse_Results_FrequencyAndPhase_FrequencyDeviation_StandardDeviation,
                AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorRMS_Mean,
                AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorRMS_Maximum,
                AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorRMS_Minimum,
                AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorRMS_StandardDeviation,
                AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak_Mean,
                AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak_Maximum,
                AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak_Minimum,
                AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak_StandardDeviation,
         };
        /// <summary>
        /// Average Stability group. It has three tags with no statistic suffix, and none of them
        /// appears in any subgroup list. That agrees with this group being absent from
        /// _groupsSupportingSubgroups.
        /// </summary>
        private static readonly AttributeTag[] _averageStabilityAttributeTags =
          {
                //Stability
				AttributeTag.Pulse_Results_Stability_AverageAmplitude,
                AttributeTag.Pulse_Results_Stability_AveragePhase,
                AttributeTag.Pulse_Results_Stability_AverageTotal,
          }; 
        /// <summary>
        /// Stability group. It covers amplitude, phase and total, each with four statistic tags,
        /// for 12 entries. These are the per-statistic counterparts of the three average tags
        /// above.
        /// </summary>
        private static readonly AttributeTag[] _stabilityAttributeTags =
         {
                //Stability
                AttributeTag.Pulse_Results_Stability_Amplitude_Mean,
                AttributeTag.Pulse_Results_Stability_Amplitude_Maximum,
                AttributeTag.Pulse_Results_Stability_Amplitude_Minimum,
                AttributeTag.Pulse_Results_Stability_Amplitude_StandardDeviation,
                AttributeTag.Pulse_Results_Stability_Phase_Mean,
                AttributeTag.Pulse_Results_Stability_Phase_Maximum,
                AttributeTag.Pulse_Results_Stability_Phase_Minimum,
                AttributeTag.Pulse_Results_Stability_Phase_StandardDeviation,
                AttributeTag.Pulse_Results_Stability_Total_Mean,
                AttributeTag.Pulse_Results_Stability_Total_Maximum,
                AttributeTag.Pulse_Results_Stability_Total_Minimum,
                AttributeTag.Pulse_Results_Stability_Total_StandardDeviation
         };
        /// <summary>
        /// FM Chirp group. It covers two quantities with four statistic tags each, for 8 entries.
        /// </summary>
        private static readonly AttributeTag[] _fmChirpAttributeTags =
        {
                //FM Chirp
                AttributeTag.Pulse_Results_FMChirp_Rate_Mean,
                AttributeTag.Pulse_Results_FMChirp_Rate_Maximum,
                AttributeTag.Pulse_Results_FMChirp_Rate_Minimum,
                AttributeTag.Pulse_Results_FMChirp_Rate_StandardDeviation,
                AttributeTag.Pulse_Results_FMChirp_Rate2_Mean,
                AttributeTag.Pulse_Results_FMChirp_Rate2_Maximum,
                AttributeTag.Pulse_Results_FMChirp_Rate2_Minimum,
                AttributeTag.Pulse_Results_FMChirp_Rate2_StandardDeviation
        };
        /// <summary>
        /// Time Sidelobe group. It covers five quantities with four statistic tags each, for 20
        /// entries.
        /// </summary>
        private static readonly AttributeTag[] _timeSidelobeTags =
        {    //Time Sidelobe
                AttributeTag.Pulse_Results_TimeSidelobe_MainlobeWidth_Mean,
                AttributeTag.Pulse_Results_TimeSidelobe_MainlobeWidth_Maximum,
                AttributeTag.Pulse_Results_TimeSidelobe_MainlobeWidth_Minimum,
                AttributeTag.Pulse_Results_TimeSidelobe_MainlobeWidth_StandardDeviation,
                AttributeTag.Pulse_Results_TimeSidelobe_Delay_Mean,
                AttributeTag.Pulse_Results_TimeSidelobe_Delay_Maximum,
                AttributeTag.Pulse_Results_TimeSidelobe_Delay_Minimum,
                AttributeTag.Pulse_Results_TimeSidelobe_Delay_StandardDeviation,
                AttributeTag.Pulse_Results_TimeSidelobe_PeakSidelobeLevel_Mean,
                AttributeTag.Pulse_Results_TimeSidelobe_PeakSidelobeLevel_Maximum,
                AttributeTag.Pulse_Results_TimeSidelobe_PeakSidelobeLevel_Minimum,
                AttributeTag.Pulse_Results_TimeSidelobe_PeakSidelobeLevel_StandardDeviation,
                AttributeTag.Pulse_Results_TimeSidelobe_CompressionRatio_Mean,
                AttributeTag.Pulse_Results_TimeSidelobe_CompressionRatio_Maximum,
                AttributeTag.Pulse_Results_TimeSidelobe_CompressionRatio_Minimum,
                AttributeTag.Pulse_Results_TimeSidelobe_CompressionRatio_StandardDeviation,
                AttributeTag.Pulse_Results_TimeSidelobe_PeakCorrelation_Mean,
                AttributeTag.Pulse_Results_TimeSidelobe_PeakCorrelation_Maximum,
                AttributeTag.Pulse_Results_TimeSidelobe_PeakCorrelation_Minimum,
                AttributeTag.Pulse_Results_TimeSidelobe_PeakCorrelation_StandardDeviation
        };
        /// <summary>
        /// Pulse count belongs to no named group. GetResultGroupings publishes it under the
        /// string.Empty key. Since string.Empty is not in _groupsSupportingSubgroups,
        /// GetSubgroups(string.Empty) returns an empty sequence.
        /// </summary>
        private static readonly AttributeTag[] _unnamedGroupAttributeTags =
        {
                AttributeTag.Pulse_Results_PulseCount,
        };
        /// <summary>
        /// GetSubgroups returns this array in this order for every group that supports subgroups.
        /// Each entry must also be a key of _subGroupDictionary for the lookup by subgroup name to
        /// find a list.
        /// </summary>
        private static readonly string[] _subgroups =
        {
                MeanSubgroup,
                MinimumSubgroup,
                MaximumSubgroup,
                StandardDeviationSubgroup
        };
        //Groups with subgroups
        private static readonly string[] _groupsSupportingSubgroups =
        {
                LevelGroup,
                TimeGroup,
                FrequencyAndPhaseGroup,
                FMChirpGroup,
                StabilityGroup,
                TimeSidelobeGroup,
        };

        //Mean Subgroup
        private static readonly List<(string, string)> _meanSubgroupAttributeList = new List<(string, string)>
        {
                (AttributeTag.Pulse_Results_Level_TopLevel_Mean.ToString(),TopLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_BaseLevel_Mean.ToString(),BaseLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_AverageOnLevel_Mean.ToString(),AverageOnLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_PeakLevel_Mean.ToString(),PeakLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_AverageLevel_Mean.ToString(),AverageLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_Overshoot_Mean.ToString(),OvershootDisplayName),
                (AttributeTag.Pulse_Results_Level_Droop_Mean.ToString(),DroopDisplayName),
                (AttributeTag.Pulse_Results_Level_Ripple_Mean.ToString(),RippleDisplayName),
                (AttributeTag.Pulse_Results_Time_RiseTime_Mean.ToString(),RiseTimeDisplayName),
                (AttributeTag.Pulse_Results_Time_FallTime_Mean.ToString(),FallTimeDisplayName),                                                
                (AttributeTag.Pulse_Results_Time_PulseWidth_Mean.ToString(),PulseWidthDisplayName),
                (AttributeTag.Pulse_Results_Time_PulseOffDuration_Mean.ToString(),PulseOffDurationDisplayName),
                (AttributeTag.Pulse_Results_Time_DutyCycle_Mean.ToString(),DutyCycleDisplayName),
                (AttributeTag.Pulse_Results_Time_PulseRepetitionInterval_Mean.ToString(),PulseRepetitionIntervalDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_AveragePhase_Mean.ToString(),AveragePhaseDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulsePhaseDifference_Mean.ToString(),PulseToPulsePhaseDifferenceDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_PhaseDeviation_Mean.ToString(),PhaseDeviationDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorRMS_Mean.ToString(),PhaseErrorRMSDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak_Mean.ToString(),PhaseErrorPeakDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_AverageFrequency_Mean.ToString(),AverageFrequencyDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulseFrequencyDifference_Mean.ToString(),PulseToPulseFrequencyDifferenceDisplayName),                                    
                (AttributeTag.Pulse_Results_FrequencyAndPhase_FrequencyDeviation_Mean.ToString(),FrequencyDeviationDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorRMS_Mean.ToString(),FrequencyErrorRMSDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak_Mean.ToString(),FrequencyErrorPeakDisplayName),
                (AttributeTag.Pulse_Results_FMChirp_Rate_Mean.ToString(),RateDisplayName),
                (AttributeTag.Pulse_Results_FMChirp_Rate2_Mean.ToString(),Rate2DisplayName),
                (AttributeTag.Pulse_Results_Stability_Amplitude_Mean.ToString(),AmplitudeStabilityDisplayName),
                (AttributeTag.Pulse_Results_Stability_Phase_Mean.ToString(),PhaseStabilityDisplayName),             
                (AttributeTag.Pulse_Results_Stability_Total_Mean.ToString(),TotalStabilityDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_MainlobeWidth_Mean.ToString(),MainlobeWidthDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_Delay_Mean.ToString(),DelayDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_PeakSidelobeLevel_Mean.ToString(),PeakSidelobeLevelDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_CompressionRatio_Mean.ToString(),CompressionRatioDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_PeakCorrelation_Mean.ToString(),PeakCorrelationDisplayName)
        };
        //Minimum Subgroup
        private static readonly List<(string, string)> _minimumSubgroupAttributeList = new List<(string, string)>
        {
                (AttributeTag.Pulse_Results_Level_TopLevel_Minimum.ToString(),TopLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_BaseLevel_Minimum.ToString(),BaseLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_AverageOnLevel_Minimum.ToString(),AverageOnLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_PeakLevel_Minimum.ToString(),PeakLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_AverageLevel_Minimum.ToString(),AverageLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_Overshoot_Minimum.ToString(),OvershootDisplayName),
                (AttributeTag.Pulse_Results_Level_Droop_Minimum.ToString(),DroopDisplayName),
                (AttributeTag.Pulse_Results_Level_Ripple_Minimum.ToString(),RippleDisplayName),
                (AttributeTag.Pulse_Results_Time_RiseTime_Minimum.ToString(),RiseTimeDisplayName),
                (AttributeTag.Pulse_Results_Time_FallTime_Minimum.ToString(),FallTimeDisplayName),
                (AttributeTag.Pulse_Results_Time_PulseWidth_Minimum.ToString(),PulseWidthDisplayName),
                (AttributeTag.Pulse_Results_Time_PulseOffDuration_Minimum.ToString(),PulseOffDurationDisplayName),
                (AttributeTag.Pulse_Results_Time_DutyCycle_Minimum.ToString(),DutyCycleDisplayName),
                (AttributeTag.Pulse_Results_Time_PulseRepetitionInterval_Minimum.ToString(),PulseRepetitionIntervalDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_AveragePhase_Minimum.ToString(),AveragePhaseDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulsePhaseDifference_Minimum.ToString(),PulseToPulsePhaseDifferenceDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_PhaseDeviation_Minimum.ToString(),PhaseDeviationDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorRMS_Minimum.ToString(),PhaseErrorRMSDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak_Minimum.ToString(),PhaseErrorPeakDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_AverageFrequency_Minimum.ToString(),AverageFrequencyDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulseFrequencyDifference_Minimum.ToString(),PulseToPulseFrequencyDifferenceDisplayName),                                    
                (AttributeTag.Pulse_Results_FrequencyAndPhase_FrequencyDeviation_Minimum.ToString(),FrequencyDeviationDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorRMS_Minimum.ToString(),FrequencyErrorRMSDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak_Minimum.ToString(),FrequencyErrorPeakDisplayName),
                (AttributeTag.Pulse_Results_FMChirp_Rate_Minimum.ToString(),RateDisplayName),
                (AttributeTag.Pulse_Results_FMChirp_Rate2_Minimum.ToString(),Rate2DisplayName),
                (AttributeTag.Pulse_Results_Stability_Amplitude_Minimum.ToString(),AmplitudeStabilityDisplayName),
                (AttributeTag.Pulse_Results_Stability_Phase_Minimum.ToString(),PhaseStabilityDisplayName),
                (AttributeTag.Pulse_Results_Stability_Total_Minimum.ToString(),TotalStabilityDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_MainlobeWidth_Minimum.ToString(),MainlobeWidthDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_Delay_Minimum.ToString(),DelayDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_PeakSidelobeLevel_Minimum.ToString(),PeakSidelobeLevelDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_CompressionRatio_Minimum.ToString(),CompressionRatioDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_PeakCorrelation_Minimum.ToString(),PeakCorrelationDisplayName)
       };
        //Maximum Subroup
        private static readonly List<(string, string)> _maximumSubgroupAttributeList = new List<(string, string)>
        {
                (AttributeTag.Pulse_Results_Level_TopLevel_Maximum.ToString(),TopLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_BaseLevel_Maximum.ToString(),BaseLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_AverageOnLevel_Maximum.ToString(),AverageOnLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_PeakLevel_Maximum.ToString(),PeakLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_AverageLevel_Maximum.ToString(),AverageLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_Overshoot_Maximum.ToString(),OvershootDisplayName),
                (AttributeTag.Pulse_Results_Level_Droop_Maximum.ToString(),DroopDisplayName),
                (AttributeTag.Pulse_Results_Level_Ripple_Maximum.ToString(),RippleDisplayName),
                (AttributeTag.Pulse_Results_Time_RiseTime_Maximum.ToString(),RiseTimeDisplayName),
                (AttributeTag.Pulse_Results_Time_FallTime_Maximum.ToString(),FallTimeDisplayName),
                (AttributeTag.Pulse_Results_Time_PulseWidth_Maximum.ToString(),PulseWidthDisplayName),
                (AttributeTag.Pulse_Results_Time_PulseOffDuration_Maximum.ToString(),PulseOffDurationDisplayName),
                (AttributeTag.Pulse_Results_Time_DutyCycle_Maximum.ToString(),DutyCycleDisplayName),                                                
				(AttributeTag.Pulse_Results_Time_PulseRepetitionInterval_Maximum.ToString(),PulseRepetitionIntervalDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_AveragePhase_Maximum.ToString(),AveragePhaseDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulsePhaseDifference_Maximum.ToString(),PulseToPulsePhaseDifferenceDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_PhaseDeviation_Maximum.ToString(),PhaseDeviationDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorRMS_Maximum.ToString(),PhaseErrorRMSDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak_Maximum.ToString(),PhaseErrorPeakDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_AverageFrequency_Maximum.ToString(),AverageFrequencyDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulseFrequencyDifference_Maximum.ToString(),PulseToPulseFrequencyDifferenceDisplayName),                                    
                (AttributeTag.Pulse_Results_FrequencyAndPhase_FrequencyDeviation_Maximum.ToString(),FrequencyDeviationDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorRMS_Maximum.ToString(),FrequencyErrorRMSDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak_Maximum.ToString(),FrequencyErrorPeakDisplayName),
                (AttributeTag.Pulse_Results_FMChirp_Rate_Maximum.ToString(),RateDisplayName),
                (AttributeTag.Pulse_Results_FMChirp_Rate2_Maximum.ToString(),Rate2DisplayName),
                (AttributeTag.Pulse_Results_Stability_Amplitude_Maximum.ToString(),AmplitudeStabilityDisplayName),
                (AttributeTag.Pulse_Results_Stability_Phase_Maximum.ToString(),PhaseStabilityDisplayName),
                (AttributeTag.Pulse_Results_Stability_Total_Maximum.ToString(),TotalStabilityDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_MainlobeWidth_Maximum.ToString(),MainlobeWidthDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_Delay_Maximum.ToString(),DelayDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_PeakSidelobeLevel_Maximum.ToString(),PeakSidelobeLevelDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_CompressionRatio_Maximum.ToString(),CompressionRatioDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_PeakCorrelation_Maximum.ToString(),PeakCorrelationDisplayName)
        };
        //Standard Deviation subgroup
        private static readonly List<(string, string)> _standardDeviationSubgroupAttributeList = new List<(string, string)>
        {
                (AttributeTag.Pulse_Results_Level_TopLevel_StandardDeviation.ToString() , TopLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_BaseLevel_StandardDeviation.ToString(),BaseLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_AverageOnLevel_StandardDeviation.ToString(),AverageOnLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_PeakLevel_StandardDeviation.ToString(),PeakLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_AverageLevel_StandardDeviation.ToString(),AverageLevelDisplayName),
                (AttributeTag.Pulse_Results_Level_Overshoot_StandardDeviation.ToString(),OvershootDisplayName),
                (AttributeTag.Pulse_Results_Level_Droop_StandardDeviation.ToString(),DroopDisplayName),
                (AttributeTag.Pulse_Results_Level_Ripple_StandardDeviation.ToString(),RippleDisplayName),
                (AttributeTag.Pulse_Results_Time_RiseTime_StandardDeviation.ToString(),RiseTimeDisplayName),
                (AttributeTag.Pulse_Results_Time_FallTime_StandardDeviation.ToString(),FallTimeDisplayName),
                (AttributeTag.Pulse_Results_Time_PulseWidth_StandardDeviation.ToString(),PulseWidthDisplayName),
                (AttributeTag.Pulse_Results_Time_PulseOffDuration_StandardDeviation.ToString(),PulseOffDurationDisplayName),
                (AttributeTag.Pulse_Results_Time_DutyCycle_StandardDeviation.ToString(),DutyCycleDisplayName),
                (AttributeTag.Pulse_Results_Time_PulseRepetitionInterval_StandardDeviation.ToString(),PulseRepetitionIntervalDisplayName),                                                
                (AttributeTag.Pulse_Results_FrequencyAndPhase_AveragePhase_StandardDeviation.ToString(),AveragePhaseDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulsePhaseDifference_StandardDeviation.ToString(),PulseToPulsePhaseDifferenceDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_PhaseDeviation_StandardDeviation.ToString(),PhaseDeviationDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorRMS_StandardDeviation.ToString(),PhaseErrorRMSDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_PhaseErrorPeak_StandardDeviation.ToString(),PhaseErrorPeakDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_AverageFrequency_StandardDeviation.ToString(),AverageFrequencyDisplayName),
                (AttributeTag.Pulse_Results_FrequencyAndPhase_PulseToPulseFrequencyDifference_StandardDeviation.ToString(),PulseToPulseFrequencyDifferenceDisplayName),                                    
                (AttributeTag.Pulse_Results_FrequencyAndPhase_FrequencyDeviation_StandardDeviation.ToString(),FrequencyDeviationDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorRMS_StandardDeviation.ToString(),FrequencyErrorRMSDisplayName),
                (AttributeTag.Pulse_Results_FrequencyandPhase_FrequencyErrorPeak_StandardDeviation.ToString(),FrequencyErrorPeakDisplayName),
                (AttributeTag.Pulse_Results_FMChirp_Rate_StandardDeviation.ToString(),RateDisplayName),
                (AttributeTag.Pulse_Results_FMChirp_Rate2_StandardDeviation.ToString(),Rate2DisplayName),
                (AttributeTag.Pulse_Results_Stability_Amplitude_StandardDeviation.ToString(),AmplitudeStabilityDisplayName),
                (AttributeTag.Pulse_Results_Stability_Phase_StandardDeviation.ToString(),PhaseStabilityDisplayName),                                                
                (AttributeTag.Pulse_Results_Stability_Total_StandardDeviation.ToString(),TotalStabilityDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_MainlobeWidth_StandardDeviation.ToString(),MainlobeWidthDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_Delay_StandardDeviation.ToString(),DelayDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_PeakSidelobeLevel_StandardDeviation.ToString(),PeakSidelobeLevelDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_CompressionRatio_StandardDeviation.ToString(),CompressionRatioDisplayName),
                (AttributeTag.Pulse_Results_TimeSidelobe_PeakCorrelation_StandardDeviation.ToString(),PeakCorrelationDisplayName),
         };

        /// <summary>
        /// Maps each subgroup name to its list of (identifier, display name) pairs. Static field
        /// initializers run in textual order, and the four lists are declared above this field, so
        /// they already exist when the dictionary is filled. Moved above them, the dictionary would
        /// capture null lists. The lists are declared with unnamed (string, string) tuples, which
        /// convert to the alias's named tuple type because tuple element names are not part of type
        /// identity.
        /// </summary>
        private static readonly ResultsGroups _subGroupDictionary = new ResultsGroups
        {
                        { MeanSubgroup, _meanSubgroupAttributeList },
                        { MinimumSubgroup, _minimumSubgroupAttributeList },
                        { MaximumSubgroup, _maximumSubgroupAttributeList },
                        { StandardDeviationSubgroup, _standardDeviationSubgroupAttributeList },
        };

        /// <summary>
        /// Nothing to set up: every table is static and is initialized before the first instance
        /// exists.
        /// </summary>
        public MeasurementResultsFormatter()
        {            
        }

        /// <summary>
        /// Produces the full group map. Eight keys are present: string.Empty for pulse count, then
        /// one key per named group, including Average Stability. Each value is the identifier list
        /// for that group, in the table order above.
        /// </summary>
        public override IReadOnlyDictionary<string, IEnumerable<string>> GetResultGroupings()
        {
            // A new dictionary is built on each call, so changes a caller makes to the returned
            // map or its arrays never reach the static tag tables or later calls.
            var resultsGroups = new Dictionary<string, IEnumerable<string>>();
            // Select maps each enum member to its name string, for example
            // Pulse_Results_PulseCount to "Pulse_Results_PulseCount". ToArray materialises the
            // result, so the stored value is a fixed array, not a deferred query re-run on every
            // enumeration.
            resultsGroups[string.Empty] = _unnamedGroupAttributeTags.Select(row => row.ToString()).ToArray();
            resultsGroups[LevelGroup] = _levelAttributeTags.Select(row => row.ToString()).ToArray();
            resultsGroups[TimeGroup] = _timeAttributeTags.Select(row => row.ToString()).ToArray();
            resultsGroups[FrequencyAndPhaseGroup] = _frequencyAndPhaseAttributeTags.Select(row => row.ToString()).ToArray();
            resultsGroups[FMChirpGroup] = _fmChirpAttributeTags.Select(row => row.ToString()).ToArray();
            // Average Stability is listed here like any other group even though it has no
            // subgroups. Callers get its three identifiers directly from this map.
            resultsGroups[AverageStabilityGroup] = _averageStabilityAttributeTags.Select(row => row.ToString()).ToArray();
            resultsGroups[StabilityGroup] = _stabilityAttributeTags.Select(row => row.ToString()).ToArray();
            resultsGroups[TimeSidelobeGroup] = _timeSidelobeTags.Select(row => row.ToString()).ToArray();          

            // The concrete Dictionary is returned through the read-only interface, and its
            // IEnumerable<string> values are string arrays.
            return resultsGroups;
        }

        /// <summary>
        /// Tells whether a group splits into the four statistic subgroups. For example, "Time"
        /// yields Mean, Minimum, Maximum and Standard Deviation, while "Average Stability" or
        /// string.Empty yields nothing.
        /// </summary>
        public override IEnumerable<string> GetSubgroups(string groupIdentifier)
        {
            // Enumerable.Contains with the default string comparer is an exact, case-sensitive
            // match against the six names in _groupsSupportingSubgroups. A null identifier matches
            // none of them and falls through to the empty result.
            if (_groupsSupportingSubgroups.Contains(groupIdentifier))
            {
                // The same static array is returned on every call, so all six supporting groups
                // share one subgroup list.
                return _subgroups;
            }
            // Unknown or non-splitting groups get an empty sequence rather than null, so callers
            // can enumerate the result without a check.
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Resolves a subgroup name to its (identifier, display name) pairs. The lookup is keyed by
        /// subgroup only, not by group.
        /// </summary>
        public override IEnumerable<(string attributeIdentifier, string displayName)> GetAttributeIdentifierAndDisplayNamePairsForSubGroup(string subGroupIdentifier)
        {
            // Passes the subgroup name together with _subGroupDictionary to the inherited
            // overload. The names that can be found are the four GetSubgroups returns. For
            // example, "Minimum" selects _minimumSubgroupAttributeList, whose first pair is
            // ("Pulse_Results_Level_TopLevel_Minimum", "Top Level"). That list mixes identifiers
            // from all six subgrouped groups, so a caller wanting one group's rows matches them
            // against that group's identifiers from GetResultGroupings.
            return GetAttributeIdentifierAndDisplayNamePairsForSubGroup(subGroupIdentifier, _subGroupDictionary);
        }
    }
}
