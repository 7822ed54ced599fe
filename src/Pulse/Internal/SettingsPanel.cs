/*
 * Defines which Pulse attributes the measurement settings panel shows and how they are grouped.
 * Tier one uses short rows of tags that are handed to the tier-one builder. Tier two uses a
 * dictionary from group label to tag names, built once during static initialisation and handed to
 * the tier-two builder through a delegate. Both paths turn enum tags into member names with
 * ToString, so the builders match attributes in the supplied dictionary by those names.
 */
using NationalInstruments.InstrumentFramework.RFSigAn;
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal;
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Resources;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Pulse.Internal
{
    internal sealed class SettingsPanel : IMeasurementSettingsPanelMultipleMeasurements
    {
        /// <summary>
        /// These labels are the keys of the tier-two group dictionary. The empty-string key holds
        /// the attributes that sit outside any named group.
        /// </summary>
        private const string MultiburstGroup = @"Multiburst";
        private const string DetectionGroup = @"Detection";
        private const string LevelGroup = @"Level";
        private const string MeasurementPointGroup = @"Measurement Point";
        private const string MultipleMeasurementPointsGroup = @"Multiple Measurement Points";
        private const string FrequencyAndPhaseGroup = @"Frequency And Phase";
        private const string StabilityGroup = @"Stability";
        private const string AdvancedGroup = @"Advanced";
        private const string TimeSidelobeGroup = @"Time Sidelobe";

        /// <summary>
        /// Each inner array is one row of tier-one tags, and the builder receives them as rows of
        /// names. Every tag here also appears in one of the tier-two lists, so tier one shows a
        /// subset of the tier-two settings.
        /// </summary>
        private static readonly AttributeTag[][] _tier1AttributeTags =
        {
            new []
            {
                AttributeTag.Pulse_DetectionReference,
                AttributeTag.Pulse_DetectionThreshold
            },
            new []
            {
                AttributeTag.Pulse_MeasurementPointReference,
                AttributeTag.Pulse_MeasurementPointOffset                
            },
            new []
            {
                AttributeTag.Pulse_MetricsEnabled,
                AttributeTag.Pulse_Selected_Pulse_Trace               
            },
            new []
            {
                AttributeTag.Pulse_Stability_Enabled,
                AttributeTag.Pulse_Stability_FrequencyErrorCompensation               
            }
        };

        /// <summary>
        /// Ungrouped tier-two attributes, which are stored under the empty-string key of the group
        /// dictionary.
        /// </summary>
        private static readonly AttributeTag[] _tier2AttributeTags = new[]
        {
            AttributeTag.Pulse_MetricsEnabled,
            AttributeTag.Pulse_Selected_Burst_Trace,
            AttributeTag.Pulse_Selected_Pulse_Trace,
            AttributeTag.Pulse_AmplitudeTraceUnit,
            AttributeTag.Pulse_Metrics_AmplitudeDeviationUnit
        };

        /// <summary>
        /// Multiburst enable and length are kept together so they form one group.
        /// </summary>
        private static readonly AttributeTag[] _tier2MultiburstAttributeTags = new[]
        {
            AttributeTag.Pulse_Multiburst_Enabled,
            AttributeTag.Pulse_Multiburst_Length           
        };

        private static readonly AttributeTag[] _tier2DetectionAttributeTags = new[]
        {
            AttributeTag.Pulse_DetectionReference,
            AttributeTag.Pulse_DetectionThreshold,
            AttributeTag.Pulse_DetectionHysteresis,
            AttributeTag.Pulse_MinimumOffDuration            
        };

        private static readonly AttributeTag[] _tier2LevelAttributeTags = new[]
        {
            AttributeTag.Pulse_Level_ComputationMethod,
            AttributeTag.Pulse_Level_AmplitudeDomain,
            AttributeTag.Pulse_Level_UpperThreshold,
            AttributeTag.Pulse_Level_WidthThreshold,
            AttributeTag.Pulse_Level_LowerThreshold,
            AttributeTag.Pulse_Level_DroopCompensationEnabled                                 
        };

        private static readonly AttributeTag[] _tier2MeasurementPointAttributeTags = new[]
        {
            AttributeTag.Pulse_MeasurementPointReference,
            AttributeTag.Pulse_MeasurementPointOffset,
            AttributeTag.Pulse_MeasurementPointAveragingDuration            
        };

        private static readonly AttributeTag[] _tier2MultipleMeasurementPointsAttributeTags = new[]
        {
            AttributeTag.Pulse_MultipleMeasurementPoints_Enabled,
            AttributeTag.Pulse_MultipleMeasurementPoints_WindowStart,
            AttributeTag.Pulse_MultipleMeasurementPoints_WindowStop,
            AttributeTag.Pulse_MultipleMeasurementPoints_WindowStepSize            
        };

        /// <summary>
        /// Frequency-and-phase settings, covering the deviation range, the modulation type and the
        /// CW frequency offset with its auto switch.
        /// </summary>
        private static readonly AttributeTag[] _tier2FrequencyAndPhaseAttributeTags = new[]
        {
            AttributeTag.Pulse_FrequencyAndPhaseDeviationRange_Reference,
            AttributeTag.Pulse_FrequencyAndPhaseDeviationRange_Length,
            AttributeTag.Pulse_FrequencyAndPhaseDeviationRange_EdgeStart,
            AttributeTag.Pulse_FrequencyAndPhaseDeviationRange_EdgeStop,
            AttributeTag.Pulse_FrequencyAndPhase_ModulationType,
            AttributeTag.Pulse_FrequencyAndPhase_CWFrequencyOffsetAuto,
            AttributeTag.Pulse_FrequencyAndPhase_CWFrequencyOffset
        };

        private static readonly AttributeTag[] _tier2StabilityAttributeTags = new[]
        {
            AttributeTag.Pulse_Stability_Enabled,
            AttributeTag.Pulse_Stability_MeasurementOffset,
            AttributeTag.Pulse_Stability_ReferenceOffset,
            AttributeTag.Pulse_Stability_PulseToPulseOffset,            
            AttributeTag.Pulse_Stability_FrequencyErrorCompensation            
        };

        private static readonly AttributeTag[] _tier2TimeSidelobeAttributeTags = new[]
        {
            AttributeTag.Pulse_TimeSidelobe_Enabled,
            AttributeTag.Pulse_TimeSidelobe_ReferenceWindowType,
            AttributeTag.Pulse_TimeSidelobe_KeepOutTimeAuto,
            AttributeTag.Pulse_TimeSidelobe_KeepOutTime,
            AttributeTag.Pulse_TimeSidelobe_MinimumCorrelation            
        };

        /// <summary>
        /// The Advanced group holds only the all-traces switch.
        /// </summary>
        private static readonly AttributeTag[] _tier2AdvancedAttributeTags = new[]
        {
            AttributeTag.Pulse_AllTracesEnabled            
        };

        /// <summary>
        /// Built once when the type initialises. C# runs static initialisers in textual order, so
        /// this field must stay below the arrays it reads. Otherwise Select would receive null and
        /// the type initialiser would throw. The name lists are made concrete here, so every
        /// tier-two build reuses these same list instances.
        /// </summary>
        private static readonly Dictionary<string, IList<string>> _tier2GroupAttributesDictionary = new()
        {
            { string.Empty, _tier2AttributeTags.Select(x => x.ToString()).ToList() },
            { MultiburstGroup, _tier2MultiburstAttributeTags.Select(x => x.ToString()).ToList() },
            { DetectionGroup, _tier2DetectionAttributeTags.Select(x => x.ToString()).ToList() },
            { LevelGroup, _tier2LevelAttributeTags.Select(x => x.ToString()).ToList() },
            { MeasurementPointGroup, _tier2MeasurementPointAttributeTags.Select(x => x.ToString()).ToList() },
            { MultipleMeasurementPointsGroup, _tier2MultipleMeasurementPointsAttributeTags.Select(x => x.ToString()).ToList() },
            { FrequencyAndPhaseGroup, _tier2FrequencyAndPhaseAttributeTags.Select(x => x.ToString()).ToList() },
            { StabilityGroup, _tier2StabilityAttributeTags.Select(x => x.ToString()).ToList() },
            { TimeSidelobeGroup, _tier2TimeSidelobeAttributeTags.Select(x => x.ToString()).ToList() },
            { AdvancedGroup, _tier2AdvancedAttributeTags.Select(x => x.ToString()).ToList() },
        };

        /// <inheritdoc/>
        public IEnumerable<IViewModelAttribute> CreateTier1ViewModelAttributes(ITierOneSettingsPanelBuilder tierOneSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary, Dictionary<string, IRepeatedAttributesCollection> attributeCollectionDictionary)
        {
            // The builder gets lazily evaluated rows: the nested Select produces each row's names
            // only when the builder enumerates them. attributeCollectionDictionary is not used.
            return tierOneSettingsPanelBuilder.CreateViewModelAttributesFromTags(_tier1AttributeTags.Select(row => row.Select(column => column.ToString())), attributeDictionary);
        }

        /// <inheritdoc/>
        public IEnumerable<IInstrumentPanelsTierTwoListItem> CreateTierTwoListItems(ITierTwoSettingsPanelBuilder tierTwoSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary, Dictionary<string, IRepeatedAttributesCollection> attributeCollectionDictionary)
        {
            // Wrapping the call in a delegate means no tier-two attributes are created in this
            // method. They are built each time the delegate is invoked, against the captured
            // builder and attributeDictionary instances.
            ViewModelAttributeListCreatorDelegate getAttributesForTier2 = () => tierTwoSettingsPanelBuilder.CreateGroupViewModelAttributes(attributeDictionary, _tier2GroupAttributesDictionary);

            // Returns exactly one list item, labelled from the resource strings and tied to the
            // measurement name. attributeCollectionDictionary is ignored on this path as well.
            return new[]
            {
                InstrumentPanelsTierTwoListItemFactory.CreateInstrumentPanelsTierTwoListItem(
                    Strings.PulseMeasurementTierTwoLabel,
                    Measurement.MeasurementName,
                    getAttributesForTier2)
            };
        }
    }
}
