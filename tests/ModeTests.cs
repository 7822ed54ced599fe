using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using NationalInstruments.InstrumentFramework.RFSigAn;
using Xunit;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Tests
{
    public class ModeTests
    {
        [Fact]
        public void HostDiscoversPulseModeWithItsMeasurementAndAttributeInfos()
        {
            using var host = TestHost.Create();
            var factory = host.ModeFactory;

            Assert.Equal(new[] { "Pulse" }, factory.GetSupportedMeasurements());
            Assert.Equal(new Dictionary<string, int> { { "Pulse", 12587008 } }, factory.MeasurementEnabledAttributeIdentifiersByName);
            Assert.Equal((12587005, "PulseSignal", "SelectedPort"), (factory.SelectedPortAttributeInfo.AttributeId, factory.SelectedPortAttributeInfo.RepeatedCapability, factory.SelectedPortAttributeInfo.Tag));
            Assert.Equal((0, "DeembeddingFilePath"), (factory.DeembeddingFilePathAttributeInfo.AttributeId, factory.DeembeddingFilePathAttributeInfo.Tag));
            Assert.Equal(12582926, factory.LimitedConfigurationChangeAttributeInfo.AttributeId);
            Assert.Equal(6, factory.LimitedConfigurationChangeAttributeInfo.SupportedValues.Count);
        }

        [Fact]
        public void ModeAttributesKeepDefaultsAndCommitSettingsToTheDriverById()
        {
            using var host = TestHost.Create();

            Assert.Equal(1e9, host.Value<double>("CenterFrequency"));
            Assert.Equal(100L, host.Value<long>("MaximumPulseCount_Value"));
            Assert.Equal("PXI_Trig0", host.Value<string>("Trigger_DigitalEdge_Source"));
            Assert.Equal(1L, host.Value<long>("MeasurementFilterType"));

            // Apply returns null when a setting is accepted and an error message when it is
            // refused.
            Assert.Null(host.Apply("CenterFrequency=2.5e9"));
            Assert.Null(host.Apply("MaximumPulseCount_Value=7"));
            host.Run();

            // The values are read back from the session by attribute id on the empty selector
            // string, after Run.
            host.Session.GetAttributeDouble(string.Empty, 12582913, out var centerFrequency);
            host.Session.GetAttributeInt(string.Empty, 12582931, out var maximumPulseCount);
            Assert.Equal((2.5e9, 7), (centerFrequency, maximumPulseCount));
        }

        [Fact]
        public void ModeAttributeOutsideItsRangeIsRefusedAndKeepsItsValue()
        {
            using var host = TestHost.Create();

            // MaximumPulseCount_Value accepts 1 to 10000, so 0 is refused.
            Assert.Contains("between 1 and 10000", host.Apply("MaximumPulseCount_Value=0"));
            Assert.Contains("between 0 and", host.Apply("AcquisitionLength=-1"));
            Assert.Contains("must be one of", host.Apply("MeasurementFilterType=5"));
            // The refused 0 leaves the default of 100 in place.
            Assert.Equal(100L, host.Value<long>("MaximumPulseCount_Value"));
        }

        [Fact]
        public void ModeAttributeAvailabilityFollowsSegmentedAcquisitionTriggerTypeAndQuietTimeMode()
        {
            using var host = TestHost.Create();
            // Availability is read live, so each assertion sees every Apply before it. Reordering
            // the steps changes the expected results.
            bool Available(string tag) => host.Attributes[tag].Available;

            Assert.True(Available("AcquisitionLength"));
            Assert.False(Available("SegmentedAcquisition_Length"));
            Assert.False(Available("MaximumPulseCount_Value"));
            host.Apply("MaximumPulseCount_Enabled=true");
            Assert.True(Available("MaximumPulseCount_Value"));
            // Segmented acquisition hides AcquisitionLength and MaximumPulseCount_Value even while
            // MaximumPulseCount_Enabled is true.
            host.Apply("SegmentedAcquisition_Enabled=true");
            Assert.False(Available("AcquisitionLength"));
            Assert.False(Available("MaximumPulseCount_Value"));
            Assert.True(Available("SegmentedAcquisition_NumberofSegments"));

            Assert.False(Available("Trigger_IQPowerEdge_Level"));
            Assert.False(Available("Trigger_Delay"));
            // The trigger type is set by its display text.
            host.Apply("Trigger_Type=IQ Power Edge");
            Assert.True(Available("Trigger_IQPowerEdge_Level"));
            Assert.True(Available("Trigger_Delay"));
            Assert.False(Available("Trigger_DigitalEdge_Source"));
            Assert.True(Available("Trigger_MinimumQuietTime_Duration"));
            // With quiet-time mode on, the duration is hidden.
            host.Apply("Trigger_MinimumQuietTime_Mode=true");
            Assert.False(Available("Trigger_MinimumQuietTime_Duration"));
        }

        [Fact]
        public void ModeListsTheAttributesTheHostTreatsSpecially()
        {
            using var host = TestHost.Create();
            var factory = host.ModeFactory;

            // Assert.Equal compares these sequences in order, so the order of the returned
            // attributes matters.
            Assert.Equal(new[] { "Pulse_MeasurementEnabled", "Pulse_AllTracesEnabled", "SelectedPort" }, factory.GetAttributesThatOverrideDriverDefault(host.Attributes, null).Select(attribute => attribute.Tag));
            Assert.Equal(new[] { "DeembeddingFilePath", "ReferenceLevel" }, factory.GetAttributesThatNeedToBeQueriedInErroredState(host.Attributes, host.Attributes.Values).Select(attribute => attribute.Tag));
            Assert.Equal("SelectedPort", factory.GetDataCaptureConfigurationAttributesTag().First());
            Assert.Equal(9, factory.GetDataCaptureConfigurationAttributesTag().Count());
            Assert.Empty(factory.CreateModeRepeatedAttributesCollections(host.ModeAttributes));
            Assert.NotNull(factory.CreateModeMarkerCollection());
            // The lookup needs tags that host.ModeAttributes does not hold, so a dictionary built
            // only from them throws KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => factory.GetAttributesThatOverrideDriverDefault(host.ModeAttributes.ToDictionary(attribute => attribute.Tag), null));
        }

        [Fact]
        public void AutoLevelActionSetsReferenceLevelFromTheInputPeakOverItsInterval()
        {
            using var host = TestHost.Create(0.2, 0.3);
            Assert.Null(host.Apply("ReferenceLevelHeadroom=1.5"));
            // Two pulses of 0.2 V and 0.3 V. A 20 µs interval is 200 samples at 10 MS/s, so it
            // covers the first pulse (samples 50 to 99) and ends before the second starts at
            // sample 300.
            Assert.Null(host.Apply("AutoLevel_Measurement_Interval=20e-6"));
            // The interval must be at least 1E-12, so 0 is refused and 20e-6 stays set.
            Assert.Contains("between 1E-12", host.Apply("AutoLevel_Measurement_Interval=0"));

            host.PressAutoLevel();
            host.Run();

            // Peak power of 0.2 V into 50 Ω is 0.04 / 50 = 0.8 mW, about -0.969 dBm. With 1.5 dB
            // of headroom the expected level is about 0.531 dBm.
            var firstPulsePeakDbm = 10 * Math.Log10(0.2 * 0.2 / 50 * 1000);
            Assert.Equal(firstPulsePeakDbm + 1.5, host.Value<double>("ReferenceLevel"), 3);
            Assert.False(host.Value<bool>("AutoLevel"));
        }

        [Fact]
        public void ModeSettingsPanelLaysOutTierOneTierTwoAndThePulseItem()
        {
            using var host = TestHost.Create();
            // The cast throws InvalidCastException unless the panel implements the
            // multiple-measurements interface.
            var panel = (IModeSettingsPanelMultipleMeasurements)host.ModeFactory.CreateSettingsPanel();
            var builder = new SettingsPanelBuilder();
            var collections = new Dictionary<string, IRepeatedAttributesCollection>();

            var personality = panel.CreatePersonalityTier1ViewModelAttributes(builder, host.Attributes).ToList();
            // Three top-level items hold five attributes because Tags flattens groups.
            Assert.Equal(3, personality.Count);
            Assert.Equal(new[] { "CenterFrequency", "AcquisitionLength", "ReferenceLevel", "MeasurementBandwidth", "MeasurementFilterType" }, personality.Tags());
            var headers = new List<string>();
            // The callback gets the trigger type and force-trigger attributes once. The other
            // trigger attributes go to builder.Items.
            panel.CreateTriggerSection(builder, builder, host.Attributes, (type, force) =>
            {
                headers.Add(type.Tag + "," + force.Tag);
                return null;
            });
            Assert.Equal(new[] { "Trigger_Type,ForceTrigger" }, headers);
            // Trigger_IQPowerEdge_Level and Trigger_Delay are listed though unavailable at the
            // default trigger type, so this layout does not follow availability.
            Assert.Equal(new[] { "Trigger_IQPowerEdge_Level", "Trigger_Delay", "Trigger_MinimumQuietTime_Duration", "Trigger_DigitalEdge_Source" }, builder.Items.Tags());

            Assert.Equal(new[] { "CenterFrequency" }, panel.CreateFrequencyTier2ViewModelAttributeListCreatorDelegate(builder, host.Attributes, collections)().Tags());
            Assert.Equal(
                new[] { "ReferenceLevel", "ExternalAttenuation", "ReferenceLevelHeadroom", "Auto Level/AutoLevel_ActionButton", "Auto Level/AutoLevel_Measurement_Interval", "Auto Level/AutoLevel_Measurement_Bandwidth", "Auto Level/Advanced_AutoLevelInitialReferenceLevel", "De-embedding/SelectedPort", "De-embedding/DeembeddingFilePath" },
                panel.CreateAmplitudeTier2ViewModelAttributeListCreatorDelegate(builder, host.Attributes, collections)().Tags());
            Assert.Empty(panel.CreateBandwidthTier2ViewModelAttributeListCreatorDelegate(builder, host.Attributes, collections)());
            // This counts top-level items, not flattened tags.
            Assert.Equal(10, panel.CreateTriggerTier2ViewModelAttributeListCreatorDelegate(builder, host.Attributes)().Count());

            var pulseItem = Assert.Single(panel.CreateAdditionalModeTierTwoListItems(builder, host.Attributes, collections));
            // The item's identifier equals the panel's PersonalityTier2PanelIdentifier.
            Assert.Equal(("Pulse", "Pulse Identifier", "Pulse Identifier"), (pulseItem.Label, pulseItem.Identifier, panel.PersonalityTier2PanelIdentifier));
            Assert.Equal(
                new[] { "MeasurementBandwidth", "MeasurementFilterType", "AcquisitionLength", "Maximum Pulse Count/MaximumPulseCount_Enabled", "Maximum Pulse Count/MaximumPulseCount_Value", "Segmented Acquisition/SegmentedAcquisition_Enabled", "Segmented Acquisition/SegmentedAcquisition_NumberofSegments", "Segmented Acquisition/SegmentedAcquisition_Length" },
                pulseItem.CreateViewModelAttributes().Tags());
        }
    }
}
