/*
 * Supplies the Pulse mode's settings panel content from static tag tables, which decide which
 * driver attributes appear in the compact tier-one sections and the detailed tier-two groups. Each
 * public method passes those tables and the caller's attribute dictionary to the builder it is
 * given, which produces the view-model attributes. The tier-two methods return delegates, so
 * nothing is built until the caller invokes them, and each call rebuilds the lists. The amplitude
 * grouping is computed once, when the type is initialised, and a feature toggle read at that
 * moment decides whether it holds an auto-level group.
 */
using NationalInstruments.FeatureToggles;
using NationalInstruments.InstrumentFramework.RFmx.Plugin;
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Resources;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using NationalInstruments.InstrumentFramework.RFSigAn;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal
{
    /// <summary>
    /// Mode setting plugin panel to configure Pulse personality attributes.
    /// </summary>
    [PartNotDiscoverable]
    [Export(typeof(IModeSettingsPanel))]
    [Export(typeof(IModeSettingsPanelMultipleMeasurements))]
    internal sealed class ModeSettingsPanel : BaseRFSigAnModeSettingsPanel, IModeSettingsPanelMultipleMeasurements
    {
        /// <summary>
        /// Group name for the advanced amplitude attributes, also passed as the group name to the
        /// base bandwidth helper.
        /// </summary>
        private const string AdvancedBlock = "Advanced";

        /// <summary>
        /// Dictionary key for the auto-level group, which is added only when the pulse auto-level
        /// toggle is on.
        /// </summary>
        private const string AutoLevelBlock = "Auto Level";

        /// <summary>
        /// Each inner array is one row handed to the tier-one builder; the second row pairs
        /// reference level with an empty entry instead of a second tag.
        /// </summary>
        private static readonly string[][] _personalitySectionTier1Tags =
        {
            new []{ AttributeTag.CenterFrequency.ToString(), AttributeTag.AcquisitionLength.ToString() },
            new []{ AttributeTag.ReferenceLevel.ToString(), "" },
            new []{ AttributeTag.MeasurementBandwidth.ToString(), AttributeTag.MeasurementFilterType.ToString() },
        };

        /// <summary>
        /// A single row of four trigger tags for the tier-one trigger section.
        /// </summary>
        private static readonly string[][] _triggerSectionTier1Tags =
        {
            new []{ AttributeTag.Trigger_IQPowerEdge_Level.ToString(),
                    AttributeTag.Trigger_Delay.ToString(),
                    AttributeTag.Trigger_MinimumQuietTime_Duration.ToString(),
                    AttributeTag.Trigger_DigitalEdge_Source.ToString()
            },
        };

        /// <summary>
        /// Read only by CreateAmplitudeTier2Tags, which copies these tags into the dictionary's
        /// unnamed group.
        /// </summary>
        private static readonly IEnumerable<string> _amplitudeTier2TagsBeforeAutoLevel = new List<string>
            {
                AttributeTag.ReferenceLevel.ToString(),
                AttributeTag.ExternalAttenuation.ToString(),
                AttributeTag.ReferenceLevelHeadroom.ToString()
            };

        /// <summary>
        /// Copied into the amplitude dictionary only when the toggle is on at type initialisation;
        /// otherwise these tags are never shown.
        /// </summary>
        private static readonly IEnumerable<string> _autoLevelTier2Tags = new List<string>
        {
            AttributeTag.AutoLevel_ActionButton.ToString(),
            AttributeTag.AutoLevel_Measurement_Interval.ToString(),
            AttributeTag.AutoLevel_Measurement_Bandwidth.ToString(),
            AttributeTag.Advanced_AutoLevelInitialReferenceLevel.ToString()
        };

        /// <summary>
        /// Passed to the builder in this order, then followed by the base start-trigger and
        /// advance-trigger groups; start termination comes from the instrument tag set rather than
        /// the mode's.
        /// </summary>
        private static readonly IEnumerable<string> _triggerTier2Tags = new List<string>
            {
                AttributeTag.Trigger_Type.ToString(),
                AttributeTag.Trigger_IQPowerEdge_Source.ToString(),
                AttributeTag.Trigger_IQPowerEdge_LevelType.ToString(),
                AttributeTag.Trigger_IQPowerEdge_Level.ToString(),
                AttributeTag.Trigger_IQPowerEdge_Slope.ToString(),
                AttributeTag.Trigger_DigitalEdge_Source.ToString(),
                AttributeTag.Trigger_DigitalEdge_Edge.ToString(),
                AttributeTag.Trigger_Delay.ToString(),
                AttributeTag.Trigger_MinimumQuietTime_Mode.ToString(),
                AttributeTag.Trigger_MinimumQuietTime_Duration.ToString(),
                InstrAttributeTag.Trigger_StartTermination.ToString()
            };

        /// <summary>
        /// Mode center frequency plus the instrument-level frequency offset, shown ahead of the
        /// base instrument frequency groups.
        /// </summary>
        private static readonly IEnumerable<string> _frequencyTier2Tags = new List<string>
        {
            AttributeTag.CenterFrequency.ToString(),
            InstrAttributeTag.FrequencyOffset.ToString(),
        };

        /// <summary>
        /// Tags for the segmented acquisition group on the Pulse tier-two page.
        /// </summary>
        private static readonly IList<string> _segmentedAcquisitionTier2Tags = new List<string>
            {
                AttributeTag.SegmentedAcquisition_Enabled.ToString(),
                AttributeTag.SegmentedAcquisition_NumberofSegments.ToString(),
                AttributeTag.SegmentedAcquisition_Length.ToString()
            };

        /// <summary>
        /// Tags for the maximum pulse count group on the Pulse tier-two page.
        /// </summary>
        private static readonly IList<string> _maximumPulseCountTier2Tags = new List<string>
        {
            AttributeTag.MaximumPulseCount_Enabled.ToString(),
            AttributeTag.MaximumPulseCount_Value.ToString()
        };

        /// <summary>
        /// Listed under the string.Empty key of the Pulse page dictionary, before the two named
        /// groups.
        /// </summary>
        private static readonly IList<string> _personalityTier2Tags = new List<string>
            {
                AttributeTag.MeasurementBandwidth.ToString(),
                AttributeTag.MeasurementFilterType.ToString(),
                AttributeTag.AcquisitionLength.ToString()
            };

        /// <summary>
        /// Static initialisers run in declaration order, so this field must stay below the two
        /// lists CreateAmplitudeTier2Tags reads; placed above them, they would still be null and
        /// the Select call would throw during type initialisation.
        /// </summary>
        private static readonly Dictionary<string, IList<string>> _amplitudeTier2TagsBeforeAutoLevelAndAutoLevel = CreateAmplitudeTier2Tags();

        /// <summary>
        /// Dictionary key and group name for the segmented acquisition tags.
        /// </summary>
        private const string SegmentedAcquisitionBlock = "Segmented Acquisition";

        /// <summary>
        /// Dictionary key and group name for the maximum pulse count tags.
        /// </summary>
        private const string MaximumPulseCountBlock = "Maximum Pulse Count";

        /// <summary>
        /// Returned as PersonalityTier2PanelIdentifier and also given to the list item built in
        /// CreateAdditionalModeTierTwoListItems, so both refer to the same tier-two panel.
        /// </summary>
        private const string PulseIdentifier = Constants.PulseTierTwoIdentifier;

        /// <summary>
        /// The Pulse mode name reported to the framework.
        /// </summary>
        public override string ModeName => Constants.ModeName;

        /// <summary>
        /// Initialize a new instance of <see cref="ModeSettingsPanel"/>.
        /// </summary>
        [ImportingConstructor]
        public ModeSettingsPanel(
            [Import(RFmxAttributeMetadata.SelectedPortContractName)] RFmxAttributeInfo selectedPortAttributeInfo,
            [Import(RFmxAttributeMetadata.DeembeddingFilePathContractName)] RFmxAttributeInfo deembeddingFilePathAttributeInfo)
            : base(
                selectedPortAttributeInfo,
                deembeddingFilePathAttributeInfo)
        {
        }

        /// <inheritdoc />
        string IModeSettingsPanelMultipleMeasurements.PersonalityTier2PanelIdentifier
            => PulseIdentifier;

        /// <inheritdoc />
        public IEnumerable<IViewModelAttribute> CreatePersonalityTier1ViewModelAttributes(ITierOneSettingsPanelBuilder tierOneSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary)
        {
            // Built fresh on each call; only the tier-one personality rows are added.
            var viewModelAttributes = new List<IViewModelAttribute>();

            // The builder turns each row of tags into view-model attributes, looking each tag up
            // in the dictionary it is given.
            viewModelAttributes.AddRange(tierOneSettingsPanelBuilder.CreateViewModelAttributesFromTags(_personalitySectionTier1Tags, attributeDictionary));

            return viewModelAttributes;
        }

        /// <inheritdoc />
        public override void CreateTriggerSection(ISettingsPanelViewModelAttributeBuilder builder, ITierOneSettingsPanelBuilder tierOneSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary, Func<IEnumAttribute<long>, IBooleanAttribute, IDisposable> createTriggerHeaderSectionAction)
        {
            // Items are created before the header section opens, then added inside it.
            var viewModelAttributes = new List<IViewModelAttribute>();

            // Uses the single four-tag trigger row defined above.
            viewModelAttributes.AddRange(tierOneSettingsPanelBuilder.CreateViewModelAttributesFromTags(_triggerSectionTier1Tags, attributeDictionary));

            // Both lookups use the indexer, so a missing trigger-type or force-trigger key throws
            // KeyNotFoundException; an entry of the wrong type becomes null through "as". The
            // using declaration keeps the returned object alive until the method ends, so every
            // AddItem below runs before it is disposed.
            using var _ = createTriggerHeaderSectionAction(attributeDictionary[AttributeTag.Trigger_Type.ToString()] as IEnumAttribute<long>, attributeDictionary[ForceTriggerAttribute.ForceTriggerAttributeTag] as IBooleanAttribute);
            foreach (var viewModelAttribute in viewModelAttributes)
            {
                // Items are added in the order the builder returned them.
                builder.AddItem(viewModelAttribute);
            }
        }

        /// <inheritdoc />
        public ViewModelAttributeListCreatorDelegate CreateFrequencyTier2ViewModelAttributeListCreatorDelegate(ITierTwoSettingsPanelBuilder tierTwoSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary, Dictionary<string, IRepeatedAttributesCollection> attributeCollectionDictionary) =>
            () =>
                {
                    var tier2ViewModelAttributes = new List<IViewModelAttribute>();
                    // The mode's frequency tags come first, followed by the base instrument groups
                    // in a fixed order: reference, LO, repeated LO, settling.
                    tier2ViewModelAttributes.AddRange(tierTwoSettingsPanelBuilder.CreateViewModelAttributesFromTags(_frequencyTier2Tags.Select(x => x.ToString()), attributeDictionary));
                    tier2ViewModelAttributes.AddRange(CreateInstrumentTier2FrequencyReferenceGroup(tierTwoSettingsPanelBuilder, attributeDictionary));
                    tier2ViewModelAttributes.AddRange(CreateInstrumentTier2LOGroup(tierTwoSettingsPanelBuilder, attributeDictionary));
                    // Only this group reads the repeated-attribute collections; the others use the
                    // flat attribute dictionary.
                    tier2ViewModelAttributes.AddRange(CreateInstrumentTier2RepeatedLOGroup(tierTwoSettingsPanelBuilder, attributeCollectionDictionary));
                    tier2ViewModelAttributes.AddRange(CreateInstrumentTier2FrequencySettlingGroup(tierTwoSettingsPanelBuilder, attributeDictionary));
                    return tier2ViewModelAttributes;
                };

        /// <inheritdoc />
        public ViewModelAttributeListCreatorDelegate CreateAmplitudeTier2ViewModelAttributeListCreatorDelegate(ITierTwoSettingsPanelBuilder tierTwoSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary, Dictionary<string, IRepeatedAttributesCollection> attributeCollectionDictionary) =>
            () =>
            {
                // Rebuilt on every invocation of the delegate.
                var tier2ViewModelAttributes = new List<IViewModelAttribute>();

                // One group per dictionary entry: the unnamed reference-level group, plus the
                // auto-level group when the toggle was on at type initialisation.
                tier2ViewModelAttributes.AddRange(tierTwoSettingsPanelBuilder.CreateGroupViewModelAttributes(attributeDictionary, _amplitudeTier2TagsBeforeAutoLevelAndAutoLevel));
                // Deembedding attributes come from the base class and sit between the amplitude
                // groups and the advanced group.
                tier2ViewModelAttributes.AddRange(CreateDeembeddingViewModelAttributeList(tierTwoSettingsPanelBuilder, attributeDictionary));
                // The base helper's amplitude attributes are wrapped in a single group named
                // "Advanced".
                tier2ViewModelAttributes.AddRange(tierTwoSettingsPanelBuilder.CreateGroupWithAttributes(AdvancedBlock, GetAmplitudeTier2Attributes(tierTwoSettingsPanelBuilder, attributeDictionary)));

                return tier2ViewModelAttributes;
            };

        /// <inheritdoc />
        public ViewModelAttributeListCreatorDelegate CreateBandwidthTier2ViewModelAttributeListCreatorDelegate(ITierTwoSettingsPanelBuilder tierTwoSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary, Dictionary<string, IRepeatedAttributesCollection> attributeCollectionDictionary) =>
            () => CreateInstrumentTier2BandwidthGroup(tierTwoSettingsPanelBuilder, attributeDictionary, AdvancedBlock);

        /// <inheritdoc />
        public override ViewModelAttributeListCreatorDelegate CreateTriggerTier2ViewModelAttributeListCreatorDelegate(ITierTwoSettingsPanelBuilder tierTwoSettingsPanelBuilder, Dictionary<string, IDriverAttribute> attributeDictionary) =>
            () =>
                {
                    // Rebuilt on every invocation; trigger tags first, then the base start and
                    // advance trigger groups.
                    var tier2ViewModelAttributes = new List<IViewModelAttribute>();
                    tier2ViewModelAttributes.AddRange(tierTwoSettingsPanelBuilder.CreateViewModelAttributesFromTags(_triggerTier2Tags.Select(x => x.ToString()), attributeDictionary));
                    tier2ViewModelAttributes.AddRange(CreateInstrumentTier2StartTriggerGroup(tierTwoSettingsPanelBuilder, attributeDictionary));
                    tier2ViewModelAttributes.AddRange(CreateInstrumentTier2AdvanceTriggerGroup(tierTwoSettingsPanelBuilder, attributeDictionary));
                    return tier2ViewModelAttributes;
                };

        /// <inheritdoc />
        public override IEnumerable<IInstrumentPanelsTierTwoListItem> CreateAdditionalModeTierTwoListItems(
            ITierTwoSettingsPanelBuilder tierTwoSettingsPanelBuilder,
            Dictionary<string, IDriverAttribute> attributeDictionary,
            Dictionary<string, IRepeatedAttributesCollection> attributeCollectionDictionary)
        {
            // The dictionary is rebuilt each time the delegate runs, so each call yields new
            // view-model attributes.
            var viewModelAttributeListCreatorDelegate = new ViewModelAttributeListCreatorDelegate(() =>
            {
                // Keys are group names; the personality tags use string.Empty, the same pattern as
                // the amplitude dictionary.
                var tierTwoAttributeInfo = new Dictionary<string, IList<string>>
                {
                    { string.Empty, _personalityTier2Tags},
                    { MaximumPulseCountBlock, _maximumPulseCountTier2Tags},
                    { SegmentedAcquisitionBlock, _segmentedAcquisitionTier2Tags},
                };

                // The builder resolves every tag in each group against the attribute dictionary
                // captured by the closure.
                return tierTwoSettingsPanelBuilder.CreateGroupViewModelAttributes(attributeDictionary, tierTwoAttributeInfo);
            });

            // Exactly one item is returned: the Pulse page, labelled from the resources and tied
            // to PulseIdentifier. Enumerable.Empty is passed as a method group, so the framework
            // can call it for an empty attribute list.
            return new[]
                   {
                       InstrumentPanelsTierTwoListItemFactory.CreateInstrumentPanelsTierTwoListItem(Strings.PulseLabel, PulseIdentifier, viewModelAttributeListCreatorDelegate, Enumerable.Empty<IViewModelAttribute>, true)
                   };
        }

        /// <summary>
        /// Called once, from the static field initialiser, so its result is shared by every
        /// instance.
        /// </summary>
        private static Dictionary<string, IList<string>> CreateAmplitudeTier2Tags()
        {
            // ToList copies each tag sequence into a new list, because the dictionary's values
            // must be IList.
            var retVal = new Dictionary<string, IList<string>>
            {
                { string.Empty, _amplitudeTier2TagsBeforeAutoLevel.Select(x => x.ToString()).ToList() }
            };

            // The toggle is read only here, at type initialisation. When it is off the dictionary
            // has one entry; when it is on it has two, and a later change to the toggle has no
            // effect.
            if (IFRFSigAnFeatureToggles.IsPulseAutoLevelEnabled)
            {
                retVal.Add(AutoLevelBlock, _autoLevelTier2Tags.Select(x => x.ToString()).ToList());
            }

            return retVal;
        }
    }
}
