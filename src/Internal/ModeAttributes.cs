/*
 * Builds the driver attributes for the pulse mode and holds fixed tag groups that callers resolve
 * against a dictionary of attributes keyed by tag. CreateModeAttributes declares the base
 * attributes, most of them with the same PulseSignal map and folder. It wires availability
 * checkers so that trigger and acquisition settings depend on other attributes' values. When the
 * pulse auto-level toggle is on, it appends four auto-level attributes, built in dependency order.
 * The three Get methods map static tag arrays to strings or to entries of a caller's dictionary,
 * so that dictionary must already hold those tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments;
using NationalInstruments.FeatureToggles;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using NationalInstruments.InstrumentFramework.RFSigAn;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal
{
    using AttributeFactory = NationalInstruments.InstrumentFramework.RFmx.RFSigAn.AttributeFactory;

    /// <summary>
    /// Stateless holder: the only fields are readonly tag arrays, and each call to
    /// CreateModeAttributes returns fresh attribute and checker instances.
    /// </summary>
    internal static class ModeAttributes
    {
        /// <summary>
        /// Folder name passed as availableFolder or visibleFolder to each attribute in the base
        /// list except the trailing ForceTriggerAttribute, so those settings are grouped together.
        /// </summary>
        private const string ModeFolder = "Pulse Personality";

        /// <summary>
        /// Returns a new List on every call, so callers can add to or reorder it without touching
        /// other calls. The attributeCreationInfo argument is not read anywhere in the body. The
        /// base list always has the same entries in the same order, and the four auto-level entries
        /// are appended at the end only when the toggle is on.
        /// </summary>
        public static IEnumerable<IDriverAttribute> CreateModeAttributes(AttributeCreationInfo attributeCreationInfo)
        {
            // One checker instance is shared by every IQ-power-edge setting (Source, Level, Level
            // Type, Slope, Auto Minimum Quiet Time Mode), and it is also nested inside the Min
            // Quiet Time checker. Those settings all follow Trigger_Type reaching IQPowerEdge.
            var triggerTypeIQPower = new TriggerTypeStateChecker(AttributeTag.Trigger_Type.ToString(), RFmxTriggerType.IQPowerEdge);
            // Shared by the digital-edge Source and Edge attributes, so both follow the same
            // Trigger_Type value (DigitalEdge).
            var triggerTypeDigitalEdge = new TriggerTypeStateChecker(AttributeTag.Trigger_Type.ToString(), RFmxTriggerType.DigitalEdge);
            // The tag string is computed once and fed to both visibility checkers below. Both
            // groups of acquisition settings therefore key off the same attribute,
            // SegmentedAcquisition_Enabled, which is declared later in the list.
            string segmentedAcquisitionAvailabilityAttribute = AttributeTag.SegmentedAcquisition_Enabled.ToString();
            // Checker built with false. Acquisition Length, MaximumPulseCount Enabled and, through
            // a composite, MaximumPulseCount Value use it, so they are tied to segmented
            // acquisition being off.
            var segmentedAcquisitionDisabledChecker = new AutoAttributeBasedVisibilityStateChecker(segmentedAcquisitionAvailabilityAttribute, false);
            // Checker built with true, used by Number of Segments and segment Length. The two
            // acquisition groups switch as SegmentedAcquisition_Enabled toggles, so editing one
            // checker without the other breaks that pairing.
            var segmentedAcquisitionEnabledChecker = new AutoAttributeBasedVisibilityStateChecker(segmentedAcquisitionAvailabilityAttribute, true);

            // Base attributes. The trigger type entry receives 12582917 and 12582919 as its
            // digital-edge and IQ-power source IDs, which match the attributeId values of the two
            // Source entries declared after it. Changing either side alone breaks that link.
            // MaximumPulseCount Value (default 100) and Number of Segments (default 1) are limited
            // to 1..10000, and Acquisition Length (default 0.001 s) to 0..+infinity. The other
            // double ranges are unbounded. Auto Level Initial Ref Level is always listed, but it
            // is gated by the feature-toggle availability checker rather than by the if below.
            List<IDriverAttribute> driverAttributes = new List<IDriverAttribute>()
            {
                AttributeFactory.CreateDoubleAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582913,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Center Frequency",
                    tag: AttributeTag.CenterFrequency.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: new DefaultStateChecker(),
                    initialValue: 1000000000,
                    units: new DefaultMetricUnitsChecker(Units.Hertz),
                    rangeChecker: new DefaultDoubleRangeChecker(Double.NegativeInfinity, Double.PositiveInfinity),
                    formatter: new FrequencyFormatter(),
                    isClonable: true),

                AttributeFactory.CreateDoubleAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582914,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Reference Level",
                    tag: AttributeTag.ReferenceLevel.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: new DefaultStateChecker(),
                    initialValue: 0,
                    units: new ReferenceLevelUnitsChecker(),
                    rangeChecker: new DefaultDoubleRangeChecker(Double.NegativeInfinity, Double.PositiveInfinity),
                    formatter: new PowerLevelFormatter(),
                    isClonable: true),

                AttributeFactory.CreateDoubleAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582915,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"External Attenuation",
                    tag: AttributeTag.ExternalAttenuation.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: new DefaultStateChecker(),
                    initialValue: 0,
                    units: new DefaultMetricUnitsChecker(Units.Decibel),
                    rangeChecker: new DefaultDoubleRangeChecker(Double.NegativeInfinity, Double.PositiveInfinity),
                    formatter: new LogUnitsFormatter(),
                    isClonable: true),

                AttributeFactory.CreateDoubleAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12587004,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Reference Level Headroom",
                    tag: AttributeTag.ReferenceLevelHeadroom.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: new ReferenceLevelHeadroomStateChecker(),
                    initialValue: 0,
                    units: new DefaultMetricUnitsChecker(Units.Decibel),
                    rangeChecker: new DefaultDoubleRangeChecker(Double.NegativeInfinity, Double.PositiveInfinity),
                    2,
                    formattingMode: DoubleFormattingMode.FixedDecimalPlaces,
                    isClonable: true),

                AttributeFactory.CreateTriggerTypeAttribute(
                    attributeId: 12582916,
                    loadClassificationMap: new Dictionary<string, int>() { { @"PulseSignal", 0 } },
                    triggerTypeMode: AttributeTag.Trigger_Type.ToString(),
                    visibleFolder: ModeFolder,
                    defaultValue: 0,
                    triggerDigitalEdgeModeAttributeId: 12582917,
                    triggerIQPowerEdgeAttributeId: 12582919),

                AttributeFactory.CreateEnumAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582917,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Source",
                    tag: AttributeTag.Trigger_DigitalEdge_Source.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: triggerTypeDigitalEdge,
                    enumValueToString: InstrumentFramework.RFmx.RFSigAn.Constants.DigitalEdgeSourceValuesDictionary,
                    initialValue: @"PXI_Trig0",
                    isClonable: true,
                    resetOnDeviceClear: true),

                AttributeFactory.CreateEnumAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582918,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Edge",
                    tag: AttributeTag.Trigger_DigitalEdge_Edge.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: triggerTypeDigitalEdge,
                    enumValueToString: new Dictionary<long, string>
                    {
                        { 0, @"Rising Edge" },
                        { 1, @"Falling Edge" },
                    },
                    initialValue: 0,
                    isClonable: true,
                    resetOnDeviceClear: false),

                AttributeFactory.CreateStringAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582919,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Source",
                    tag: AttributeTag.Trigger_IQPowerEdge_Source.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: triggerTypeIQPower,
                    initialValue: "0",
                    isClonable: true),

                AttributeFactory.CreateDoubleAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582920,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Level",
                    tag: AttributeTag.Trigger_IQPowerEdge_Level.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: triggerTypeIQPower,
                    initialValue: -20,
                    units: new LevelTypeUnitsChecker(AttributeTag.Trigger_IQPowerEdge_LevelType.ToString()),
                    rangeChecker: new DefaultDoubleRangeChecker(Double.NegativeInfinity, Double.PositiveInfinity),
                    formatter: new LogUnitsFormatter(),
                    isClonable: true),

                AttributeFactory.CreateEnumAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12587007,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Level Type",
                    tag: AttributeTag.Trigger_IQPowerEdge_LevelType.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: triggerTypeIQPower,
                    enumValueToString: new Dictionary<long, string>
                    {
                        { 0, @"Relative" },
                        { 1, @"Absolute" },
                    },
                    initialValue: 1,
                    isClonable: true,
                    resetOnDeviceClear: false),

                AttributeFactory.CreateEnumAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582921,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Slope",
                    tag: AttributeTag.Trigger_IQPowerEdge_Slope.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: triggerTypeIQPower,
                    enumValueToString: new Dictionary<long, string>
                    {
                        { 0, @"Rising Slope" },
                        { 1, @"Falling Slope" },
                    },
                    initialValue: 0,
                    isClonable: true,
                    resetOnDeviceClear: false),

                AttributeFactory.CreateDoubleAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582922,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Delay",
                    tag: AttributeTag.Trigger_Delay.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: new TriggerEnabledStateChecker(AttributeTag.Trigger_Type.ToString()),
                    initialValue: 0,
                    units: new DefaultMetricUnitsChecker(Units.Seconds),
                    rangeChecker: new DefaultDoubleRangeChecker(Double.NegativeInfinity, Double.PositiveInfinity),
                    formatter: new SecondsFormatter(),
                    isClonable: true),

                AttributeFactory.CreateBooleanEnumAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582923,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Auto Minimum Quiet Time Mode",
                    tag: AttributeTag.Trigger_MinimumQuietTime_Mode.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: triggerTypeIQPower,
                    initialValue: false,
                    isClonable: true),

                AttributeFactory.CreateDoubleAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582924,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Min Quiet Time",
                    tag: AttributeTag.Trigger_MinimumQuietTime_Duration.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: new MinQuietTimeStateChecker(AttributeTag.Trigger_MinimumQuietTime_Mode.ToString(), triggerTypeIQPower),
                    initialValue: 0,
                    units: new DefaultMetricUnitsChecker(Units.Seconds),
                    rangeChecker: new DefaultDoubleRangeChecker(Double.NegativeInfinity, Double.PositiveInfinity),
                    formatter: new SecondsFormatter(),
                    isClonable: true),

                AttributeFactory.CreateDoubleAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582935,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Measurement Bandwidth",
                    tag: AttributeTag.MeasurementBandwidth.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: new DefaultStateChecker(),
                    initialValue: 80e6,
                    units: new DefaultMetricUnitsChecker(Units.Hertz),
                    rangeChecker: new DefaultDoubleRangeChecker(Double.NegativeInfinity, Double.PositiveInfinity),
                    formatter: new FrequencyFormatter(),
                    isClonable: true),

                AttributeFactory.CreateEnumAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582936,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Measurement Filter Type",
                    tag: AttributeTag.MeasurementFilterType.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: new DefaultStateChecker(),
                    enumValueToString: new Dictionary<long, string>
                    {
        { 0, @"Rectangular" },
        { 1, @"Gaussian" },
    },
                    initialValue: 1,
                    isClonable: true,
                    resetOnDeviceClear: false),

                AttributeFactory.CreateDoubleAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582929,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Acquisition Length",
                    tag: AttributeTag.AcquisitionLength.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: segmentedAcquisitionDisabledChecker,
                    initialValue: 0.001,
                    units: new DefaultMetricUnitsChecker(Units.Seconds),
                    rangeChecker: new DefaultDoubleRangeChecker(0, Double.PositiveInfinity),
                    formatter: new SecondsFormatter(),
                    isClonable: true),

                AttributeFactory.CreateBooleanEnumAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582930,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Enabled",
                    tag: AttributeTag.MaximumPulseCount_Enabled.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: segmentedAcquisitionDisabledChecker,
                    initialValue: false,
                    isClonable: true),

                AttributeFactory.CreateIntegerAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582931,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Value",
                    tag: AttributeTag.MaximumPulseCount_Value.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: new CompositeStateChecker(segmentedAcquisitionDisabledChecker, new AutoAttributeBasedVisibilityStateChecker(AttributeTag.MaximumPulseCount_Enabled.ToString(), true)),
                    initialValue: 100,
                    units: new DefaultMetricUnitsChecker(Units.None),
                    rangeChecker: new DefaultIntegerRangeChecker(1, 10000),
                    isClonable: true),

                AttributeFactory.CreateBooleanEnumAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582932,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Enabled",
                    tag: AttributeTag.SegmentedAcquisition_Enabled.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: new DefaultStateChecker(),
                    initialValue: false,
                    isClonable: true),

                AttributeFactory.CreateIntegerAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582933,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Number of Segments",
                    tag: AttributeTag.SegmentedAcquisition_NumberofSegments.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: segmentedAcquisitionEnabledChecker,
                    initialValue: 1,
                    units: new DefaultMetricUnitsChecker(Units.None),
                    rangeChecker: new DefaultIntegerRangeChecker(1, 10000),
                    isClonable: true),

                AttributeFactory.CreateDoubleAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582934,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Length",
                    tag: AttributeTag.SegmentedAcquisition_Length.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: segmentedAcquisitionEnabledChecker,
                    initialValue: 0.00001,
                    units: new DefaultMetricUnitsChecker(Units.Seconds),
                    rangeChecker: new DefaultDoubleRangeChecker(Double.NegativeInfinity, Double.PositiveInfinity),
                    formatter: new SecondsFormatter(),
                    isClonable: true),

                AttributeFactory.CreateDoubleAttribute(
                    attributeAccess: AttributeAccess.ReadWrite,
                    updateBehavior: UpdateBehavior.UpdateImmediately,
                    attributeId: 12582925,
                    signalTypeMap: new Dictionary<string, int> { { @"PulseSignal", 0 } },
                    perInstance: true,
                    isInternalVerification: false,
                    attributeName: @"Auto Level Initial Ref Level",
                    tag: AttributeTag.Advanced_AutoLevelInitialReferenceLevel.ToString(),
                    availableFolder: ModeFolder,
                    availabilityChecker: new FeatureToggleBasedAvailabilityStateChecker("InstrumentFramework.RFSigAn.FeatureToggle.PulseAutoLevel"),
                    initialValue: 30,
                    units: new DefaultMetricUnitsChecker(Units.Dbm),
                    rangeChecker: new DefaultDoubleRangeChecker(Double.NegativeInfinity, Double.PositiveInfinity),
                    formatter: new LogUnitsFormatter(),
                    isClonable: true),

                new ForceTriggerAttribute(AttributeTag.Trigger_Type.ToString()),
            };


            // The toggle is read at every call, so the result can differ between calls if the
            // toggle changes. With the toggle off, none of the four auto-level attributes are
            // created. The toggle-based checkers inside them, and on Auto Level Initial Ref Level,
            // use the same toggle name string.
            if (IFRFSigAnFeatureToggles.IsPulseAutoLevelEnabled)
            {
                // Created before the auto-level attribute because CreateAutoLevelAttribute takes
                // this instance. The same object must also go into the returned list so the user
                // edits the instance the auto-level attribute reads.
                DoubleAttribute measurementIntervalAttribute = CreateMeasurementIntervalAttribute();
                // Distinct from the base Measurement Bandwidth attribute: it has its own tag
                // (AutoLevel_Measurement_Bandwidth), its own instance and attributeId 0. Both
                // start at 80e6 Hz, but they are not linked by this code.
                DoubleAttribute measurementBandwidthAttribute = CreateMeasurementBandwidthAttribute();

                // Depends on both attributes above. Building it earlier, or with freshly created
                // interval or bandwidth attributes, would leave it reading instances that are not
                // in the list.
                IDriverAttribute autoLevelAttribute = CreateAutoLevelAttribute(measurementIntervalAttribute, measurementBandwidthAttribute);

                // Built last because its action closes over autoLevelAttribute. Triggering the
                // action writes true to that exact instance.
                IDriverAttribute autoLevelActionAttribute = CreateAutoLevelActionAttribute(autoLevelAttribute);

                // Order within the appended block is action, interval, bandwidth, auto-level. This
                // is the order the entries take in the returned list, which is independent of the
                // creation order needed above.
                List<IDriverAttribute> autoLevelRelatedAttributes = new List<IDriverAttribute>()
                {
                    autoLevelActionAttribute,
                    measurementIntervalAttribute,
                    measurementBandwidthAttribute,
                    autoLevelAttribute,
                };

                // Appends after ForceTriggerAttribute, so the base entries keep their positions
                // whether or not the toggle is on.
                driverAttributes.AddRange(autoLevelRelatedAttributes);
            }

            // Returned as IEnumerable, but the object is the List built above. With the toggle off
            // it holds only the base entries.
            return driverAttributes;
        }

        /// <summary>
        /// Tags whose attributes the caller's dictionary must supply. Pulse_MeasurementEnabled,
        /// Pulse_AllTracesEnabled and SelectedPort are not among the tags created in
        /// CreateModeAttributes, so the dictionary has to be filled from more than that method's
        /// output.
        /// </summary>
        private static readonly AttributeTag[] _attributeTagsThatOverrideDriverDefault = new AttributeTag[]
        {
            AttributeTag.Pulse_MeasurementEnabled,
            AttributeTag.Pulse_AllTracesEnabled,
            AttributeTag.SelectedPort,
        };

        /// <summary>
        /// Resolves each tag through the dictionary indexer, in array order:
        /// Pulse_MeasurementEnabled, Pulse_AllTracesEnabled, SelectedPort. An absent key makes the
        /// indexer throw KeyNotFoundException instead of skipping the tag, and a null dictionary
        /// throws when the lookup runs.
        /// </summary>
        public static IEnumerable<IDriverAttribute> GetAttributesThatOverrideDriverDefault(IDictionary<string, IDriverAttribute> modeAttributesByTag)
        {
            // ToList forces every lookup now, so a missing tag fails inside this call and the
            // result is a snapshot. Later replacing a dictionary entry does not change the list
            // already returned.
            return _attributeTagsThatOverrideDriverDefault
                    .Select((tag) => modeAttributesByTag[tag.ToString()]).ToList();
        }

        /// <summary>
        /// Tags for data capture configuration, returned as strings. SelectedPort comes first,
        /// followed by frequency, level and attenuation, trigger type, digital-edge source,
        /// IQ-power level, delay and measurement bandwidth. MeasurementBandwidth here is the base
        /// attribute's tag, not AutoLevel_Measurement_Bandwidth.
        /// </summary>
        private static readonly AttributeTag[] _attributesForDataCaptureConfiguration = new AttributeTag[]
        {
            AttributeTag.SelectedPort,
            AttributeTag.CenterFrequency,
            AttributeTag.ReferenceLevel,
            AttributeTag.ExternalAttenuation,
            AttributeTag.Trigger_Type,
            AttributeTag.Trigger_DigitalEdge_Source,
            AttributeTag.Trigger_IQPowerEdge_Level,
            AttributeTag.Trigger_Delay,
            AttributeTag.MeasurementBandwidth,
        };

        /// <summary>
        /// Needs no dictionary; it only converts enum tags to their names. For example,
        /// AttributeTag.CenterFrequency yields "CenterFrequency", the same string used as the tag
        /// of the Center Frequency attribute.
        /// </summary>
        public static IEnumerable<string> GetDataCaptureConfigurationAttributesTag()
        {
            // Select is deferred, so ToString runs each time the caller enumerates. The result is
            // never null, and its order follows the array.
            return _attributesForDataCaptureConfiguration.Select((x) => x.ToString());
        }

        /// <summary>
        /// Tags resolved when the caller needs attributes read back in an errored state:
        /// DeembeddingFilePath and ReferenceLevel, in that order. DeembeddingFilePath is not
        /// created in CreateModeAttributes, so it must reach the dictionary from elsewhere.
        /// </summary>
        private static readonly AttributeTag[] _attributeTagsThatNeedToBeQueriedInErroredState = new AttributeTag[]
        {
            AttributeTag.DeembeddingFilePath,
            AttributeTag.ReferenceLevel,
        };

        /// <summary>
        /// The second parameter, attributes, is not read. The result comes only from looking up the
        /// two fixed tags in modeAttributesByTag.
        /// </summary>
        public static IEnumerable<IDriverAttribute> GetAttributesThatNeedTobeQueriedInErroredState(IDictionary<string, IDriverAttribute> modeAttributesByTag, IEnumerable<IDriverAttribute> attributes)
        {
            // No ToList, so the lookups are deferred. A missing tag throws KeyNotFoundException
            // when the caller enumerates, not when this method returns, and each enumeration
            // repeats the lookups against the dictionary's current contents.
            return _attributeTagsThatNeedToBeQueriedInErroredState.Select((tag) => modeAttributesByTag[tag.ToString()]);
        }

        /// <summary>
        /// Wraps the action from CreateAutoLevelAction in a factory-built action attribute tagged
        /// AutoLevel_ActionButton. Invoking it sets autoLevelAttribute to true.
        /// </summary>
        private static IDriverAttribute CreateAutoLevelActionAttribute(IDriverAttribute autoLevelAttribute)
        {
            // The action is created here, once per call, so each action attribute is bound to the
            // autoLevelAttribute instance passed in.
            return AttributeFactory.CreateAutoLevelActionAttribute(modeAttribute: AttributeTag.AutoLevel_ActionButton.ToString(),
                                                                    action: CreateAutoLevelAction(autoLevelAttribute));
        }

        /// <summary>
        /// Builds the interval attribute that CreateAutoLevelAttributeWithBandwidth receives. It
        /// uses the same PulseSignal selector map (index 0) as the mode attributes.
        /// </summary>
        private static DoubleAttribute CreateMeasurementIntervalAttribute()
        {
            // Default fit duration 0.01. The range starts at 1e-12, so zero and negative intervals
            // fall outside it, with Double.MaxValue as the upper bound.
            return AttributeFactory.CreateAutoLevelMeasurementIntervalAttribute(signalTypeMap: new Dictionary<string, int>() { { "PulseSignal", 0 } },
                                                                                    tag: AttributeTag.AutoLevel_Measurement_Interval.ToString(),
                                                                                    defaultRfmxFitDuration: 0.01,
                                                                                    rangeChecker: new DefaultDoubleRangeChecker(1e-12, Double.MaxValue));
        }

        /// <summary>
        /// Constructed directly with the DoubleAttribute constructor rather than through
        /// AttributeFactory, so every option is spelled out here. Named and positional arguments
        /// are mixed, so reordering them can change which parameter a value binds to.
        /// </summary>
        private static DoubleAttribute CreateMeasurementBandwidthAttribute()
        {
            // Unlike the base list, it uses RefreshFromInstrument and isClonable false. Its range
            // starts at 1.0 Hz, so a zero or negative bandwidth falls outside it. It shares the
            // base Measurement Bandwidth's 80e6 initial value and the same feature-toggle name as
            // the auto-level attribute.
            return new DoubleAttribute(attributeAccess: AttributeAccess.ReadWrite,
                                        updateBehavior: UpdateBehavior.RefreshFromInstrument,
                                        attributeId: 0,
                                        selectorStringBuilder: new DefaultSelectorStringBuilder(new Dictionary<string, int>() { { "PulseSignal", 0 } }),
                                        isInternalVerification: false,
                                        isClonable: false,
                                        "Measurement Bandwidth", AttributeTag.AutoLevel_Measurement_Bandwidth.ToString(), String.Empty, 
                                        availabilityChecker: new FeatureToggleBasedAvailabilityStateChecker("InstrumentFramework.RFSigAn.FeatureToggle.PulseAutoLevel"),
                                        initialValue: 80e6,
                                        units: new DefaultMetricUnitsChecker(Units.Hertz),
                                        rangeChecker: new DefaultDoubleRangeChecker(1.0, Double.MaxValue),
                                        formatter: new FrequencyFormatter(),
                                        true);
        }

        /// <summary>
        /// Passes the two attribute instances by reference into the factory, so the auto-level
        /// attribute uses the values users set on the same objects that go into the returned list.
        /// Availability follows the PulseAutoLevel toggle.
        /// </summary>
        private static IDriverAttribute CreateAutoLevelAttribute(IDoubleAttribute measurementIntervalAttribute, IDoubleAttribute measurementBandwidthAttribute)
        {
            // The tag is AttributeTag.AutoLevel. The action built later casts this result to
            // IBooleanAttribute, so the factory must keep returning a boolean attribute for that
            // cast to succeed.
            return AttributeFactory.CreateAutoLevelAttributeWithBandwidth(tag: AttributeTag.AutoLevel.ToString(),
                                                                            availabilityChecker: new FeatureToggleBasedAvailabilityStateChecker("InstrumentFramework.RFSigAn.FeatureToggle.PulseAutoLevel"),
                                                                            measurementIntervalAttribute: measurementIntervalAttribute,
                                                                            measurementBandwidthAttribute: measurementBandwidthAttribute);
        }

        /// <summary>
        /// Returns a closure over autoLevelAttribute; nothing runs until the action is invoked.
        /// Each invocation writes true again, even if the value is already true.
        /// </summary>
        private static Action CreateAutoLevelAction(IDriverAttribute autoLevelAttribute)
        {
            // The cast to IBooleanAttribute happens at invocation, not creation. An attribute that
            // does not implement it raises InvalidCastException only when the action button fires.
            return () =>
            {
                ((IBooleanAttribute)autoLevelAttribute).CurrentValue = true;
            };
        }
    }
}
