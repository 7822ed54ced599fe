// Stand-in for the host framework's RFmx mode contracts (NationalInstruments.InstrumentFramework.RFmx.Mode)
// and its RFmx plumbing (NationalInstruments.InstrumentFramework.RFmx.RFSigAn): the MEF contracts the host
// discovers modes and measurements by, the mode operations it drives, results, selector strings and the
// driver operations that attributes and traces go through.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using NationalInstruments.InstrumentFramework.Plugin;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using NationalInstruments.InstrumentFramework.RFSigAn;
using NationalInstruments.RFmx.InstrMX;

namespace NationalInstruments.InstrumentFramework.RFmx.Mode
{
    /// <summary>A mode of the signal analyzer, exported to the host by every implementation.</summary>
    [InheritedExport]
    public interface IModeFactory
    {
        IEnumerable<Lazy<IMeasurementFactory, IMeasurementFactoryInformation>> MeasurementFactories { get; set; }

        IDictionary<string, int> MeasurementEnabledAttributeIdentifiersByName { get; }

        bool IsCaptureRawIQDataSupported { get; }

        bool IsImportGenerationConfigurationFileSupported { get; }

        bool IsForceAllTracesEnabledSupported { get; }

        RFmxAttributeInfo SelectedPortAttributeInfo { get; }

        RFmxAttributeInfo DeembeddingFilePathAttributeInfo { get; }

        RFmxEnumAttributeInfo LimitedConfigurationChangeAttributeInfo { get; }

        IModeOperations CreateModeOperations();

        IEnumerable<IDriverAttribute> CreateModeAttributes(AttributeCreationInfo attributeCreationInfo);

        IEnumerable<IRepeatedAttributesCollection> CreateModeRepeatedAttributesCollections(IEnumerable<IDriverAttribute> modeAttributes);

        IModeSettingsPanel CreateSettingsPanel();

        IEnumerable<IDriverAttribute> GetAttributesThatOverrideDriverDefault(IDictionary<string, IDriverAttribute> modeAttributesByTag, IDictionary<string, IRepeatedAttributesCollection> modeRepeatedAttributesCollectionsByIndexTag);

        IEnumerable<IDriverAttribute> GetAttributesThatNeedToBeQueriedInErroredState(IDictionary<string, IDriverAttribute> modeAttributesByTag, IEnumerable<IDriverAttribute> attributes);

        IMarkerCollection CreateModeMarkerCollection();

        IEnumerable<IMeasurement> CreateMeasurements(IEnumerable<IDriverAttribute> modeAttributes, IMarkerCollection modeMarkerCollection, AttributeCreationInfo attributeCreationInfo);

        IEnumerable<string> GetDataCaptureConfigurationAttributesTag();

        IEnumerable<string> GetSupportedMeasurements();
    }

    /// <summary>Creates one measurement of a mode.</summary>
    public interface IMeasurementFactory
    {
        string MeasurementName { get; }

        int MeasurementEnabledAttributeIdentifier { get; }

        IMeasurement CreateMeasurement(IEnumerable<IDriverAttribute> modeAttributes, IMarkerCollection modeMarkerCollection, AttributeCreationInfo attributeCreationInfo);
    }

    /// <summary>The metadata a measurement factory is exported with.</summary>
    public interface IMeasurementFactoryInformation
    {
        string ModeName { get; }

        string MeasurementName { get; }
    }

    /// <summary>Exports a measurement factory for a mode.</summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportMeasurementFactoryAttribute : ExportAttribute, IMeasurementFactoryInformation
    {
        public ExportMeasurementFactoryAttribute(string modeName, string measurementName)
            : base(typeof(IMeasurementFactory))
        {
            ModeName = modeName;
            MeasurementName = measurementName;
        }

        public string ModeName { get; }

        public string MeasurementName { get; }
    }

    /// <summary>How a result came to be.</summary>
    public enum ResultType
    {
        Named,
        Temporary,
        Snapshot
    }

    /// <summary>A measurement result of the driver.</summary>
    public sealed class Result
    {
        public Result(string resultName, ResultType resultType)
            : this(resultName, resultName, resultType)
        {
        }

        public Result(string resultName, string displayName, ResultType resultType)
        {
            ResultName = resultName;
            DisplayName = displayName;
            ResultType = resultType;
        }

        public string ResultName { get; }

        public string DisplayName { get; }

        public ResultType ResultType { get; }

        /// <summary>Gets or sets the driver's name of the snapshot this result shows.</summary>
        public string SnapshotResultName { get; set; } = string.Empty;

        public bool IsSnapshot() => ResultType == ResultType.Snapshot;

        public override string ToString() => $"{DisplayName} ({ResultType})";
    }

    /// <summary>The driver operations of a mode, which the host drives.</summary>
    public interface IModeOperations : IDisposable
    {
        string ActiveSignalName { get; }

        string CurrentResultName { get; }

        Result CurrentResult { get; }

        bool CachedResultAvailable { get; }

        RFmxAttributeInfo LimitedConfigurationChangeAttributeInfo { get; }

        void Initialize(string signalName, RFmxInstrMX instrSession);

        void InitializeForMonitorMode(string signalName, Result result, RFmxInstrMX instrSession);

        void ChangeSignalConfigurationName(string newSignalName, RFmxInstrMX instrSession);

        int EnableDefaultMeasurement();

        void AutoLevel(double measurementInterval, double measurementBandwidth);

        void GetSelectedPorts(out string selectedPorts);

        void ChangeResult(Result newResult);

        IEnumerable<Result> GetAllResults();

        int AbortMeasurements(string selectorString);

        int Commit(string selectorString);

        int WaitForMeasurementComplete(double timeout, IInstrumentNotificationCollection notificationCollection);

        int GetSelectorString(IDictionary<string, int> selectorStringDictionary, out string value, SelectorStringActionBuilder selectorStringActionBuilder = null);

        void GetSnapshotStringSpecifiers(IDictionary<string, int> selectorStringDictionary, ref string selectorString);

        int Initiate();

        int ConfigureFrequencyStartStop(string selectorString, double startFrequency, double stopFrequency);

        int ResetAttribute(string selectorString, int identifier);

        int ImportGenerationConfiguration(string filePath);

        bool IsMeasurementDone();

        void SendSoftwareEdgeTrigger();

        void AnalyzeSpectrumWaveform(Spectrum<float> spectrum);

        void AnalyzeIQWaveform(ComplexWaveform<ComplexSingle> waveform);
    }
}

namespace NationalInstruments.InstrumentFramework.RFmx.RFSigAn
{
    using NationalInstruments.InstrumentFramework.RFmx.Mode;

    /// <summary>What attributes and traces reach the driver through.</summary>
    public interface IDriverOperations
    {
        RFmxInstrMX Session { get; }

        IModeOperations ModeOperations { get; }
    }

    /// <summary>The host's driver operations: an RFmx session and the active mode's operations.</summary>
    public sealed class DriverOperations : IDriverOperations
    {
        public DriverOperations(RFmxInstrMX session, IModeOperations modeOperations)
        {
            Session = session;
            ModeOperations = modeOperations;
        }

        public RFmxInstrMX Session { get; }

        public IModeOperations ModeOperations { get; }
    }

    /// <summary>Extra steps a mode's selector string is built with.</summary>
    public sealed class SelectorStringActionBuilder
    {
        public delegate void ModeSelectorStringBuilderDelegate(IModeOperations modeOperations, IDictionary<string, int> selectorStringDictionary, ref string selectorString);

        public List<ModeSelectorStringBuilderDelegate> ModeSelectorStringAppendActions { get; } = new List<ModeSelectorStringBuilderDelegate>();
    }

    /// <summary>RFmx selector strings: parts such as "signal::name" and "result::name" joined by '/'.</summary>
    public static class SelectorStringUtility
    {
        private const string SignalPrefix = "signal::";

        public static string BuildSignalString(string signalName)
        {
            return string.IsNullOrEmpty(signalName) ? string.Empty : SignalPrefix + signalName;
        }

        public static string AppendSelectorString(string selectorString, string part)
        {
            if (string.IsNullOrEmpty(selectorString))
            {
                return part ?? string.Empty;
            }

            return string.IsNullOrEmpty(part) ? selectorString : selectorString + "/" + part;
        }

        public static string RemoveSignalSpecifierFromSelectorString(string selectorString)
        {
            return NationalInstruments.RFmx.InstrMX.RFmxSelector.Without(selectorString, "signal");
        }
    }

    /// <summary>Builds the selector string an attribute is committed or queried under.</summary>
    public interface ISelectorStringBuilder
    {
        string Build(IModeOperations modeOperations);
    }

    /// <summary>Builds the selector strings a trace is fetched under.</summary>
    public interface ISelectorStringsBuilder
    {
        string[] Build(IModeOperations modeOperations);
    }

    /// <summary>The selector string of the mode's specifiers, e.g. signal and result.</summary>
    public sealed class DefaultSelectorStringBuilder : ISelectorStringBuilder
    {
        private readonly IDictionary<string, int> _specifiers;

        public DefaultSelectorStringBuilder(IDictionary<string, int> specifiers)
        {
            _specifiers = specifiers;
        }

        public string Build(IModeOperations modeOperations)
        {
            modeOperations.GetSelectorString(_specifiers, out var selectorString);
            return selectorString;
        }
    }

    /// <summary>No selector string.</summary>
    public sealed class EmptySelectorStringBuilder : ISelectorStringBuilder
    {
        public string Build(IModeOperations modeOperations) => string.Empty;
    }

    /// <summary>One selector string of the mode's specifiers.</summary>
    public sealed class SingleElementSelectorStringsBuilder : ISelectorStringsBuilder
    {
        private readonly DefaultSelectorStringBuilder _builder;

        public SingleElementSelectorStringsBuilder(IDictionary<string, int> specifiers)
        {
            _builder = new DefaultSelectorStringBuilder(specifiers);
        }

        public string[] Build(IModeOperations modeOperations) => new[] { _builder.Build(modeOperations) };
    }

    /// <summary>Identifies an RFmx attribute the host makes for a mode.</summary>
    public class RFmxAttributeInfo
    {
        public RFmxAttributeInfo(int attributeId, string repeatedCapability, string tag)
        {
            AttributeId = attributeId;
            RepeatedCapability = repeatedCapability;
            Tag = tag;
        }

        /// <summary>An attribute that has no RFmx id.</summary>
        public RFmxAttributeInfo(string repeatedCapability, string tag)
            : this(0, repeatedCapability, tag)
        {
        }

        public int AttributeId { get; }

        public string RepeatedCapability { get; }

        public string Tag { get; }
    }

    /// <summary>Identifies an RFmx enum attribute the host makes for a mode.</summary>
    public sealed class RFmxEnumAttributeInfo : RFmxAttributeInfo
    {
        public RFmxEnumAttributeInfo(int attributeId, string repeatedCapability, string tag, IDictionary<long, string> supportedValues)
            : base(attributeId, repeatedCapability, tag)
        {
            SupportedValues = supportedValues;
        }

        public IDictionary<long, string> SupportedValues { get; }
    }

    /// <summary>The limited-configuration-change attribute's tag.</summary>
    public static class LimitedConfigurationChangeAttribute
    {
        public const string LimitedConfigurationChangeAttributeTag = "LimitedConfigurationChange";
    }

    /// <summary>RFmx trigger types.</summary>
    public enum RFmxTriggerType
    {
        None = 0,
        DigitalEdge = 1,
        IQPowerEdge = 2,
        Software = 3
    }

    /// <summary>Values shared by the RFmx modes.</summary>
    public static class Constants
    {
        public static IDictionary<string, string> DigitalEdgeSourceValuesDictionary { get; } = new Dictionary<string, string>
        {
            { "PFI0", "PFI 0" },
            { "PFI1", "PFI 1" },
            { "PXI_Trig0", "PXI Trigger Line 0" },
            { "PXI_Trig1", "PXI Trigger Line 1" },
            { "PXI_STAR", "PXI Star Trigger" },
        };

        public static IDictionary<long, string> DefaultLimitedConfigurationChangeAttributeSupportedEnumValuePairs { get; } = new Dictionary<long, string>
        {
            { 0, "Disabled" },
            { 1, "No Change" },
            { 2, "Frequency" },
            { 3, "Reference Level" },
            { 4, "Frequency and Reference Level" },
            { 5, "Selected Ports, Frequency and Reference Level" },
        };
    }

    /// <summary>Converts a mode's power unit value to the instrument's power unit.</summary>
    public interface IPowerUnitToInstrUnitConverter
    {
        RFmxInstrMXPowerUnits ConvertUnit(long powerUnit);
    }
}
