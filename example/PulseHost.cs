/*
 * Plays the host's role for the Pulse plug-in. The constructor composes the plug-in through MEF
 * and picks the factory with a Pulse measurement. It opens a session with the IQ record connected,
 * then builds the operations, the mode attributes plus three host-owned ones, and the single
 * measurement. Attributes indexes every mode, measurement and result attribute by tag and is the
 * state shared by Apply, PressAutoLevel, Run and QueryResults. Callers apply settings before Run
 * and call QueryResults after it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using NationalInstruments.FeatureToggles;
using NationalInstruments.InstrumentFramework.RFmx.Mode;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using NationalInstruments.InstrumentFramework.RFSigAn;
using NationalInstruments.RFmx.InstrMX;

namespace NationalInstruments.InstrumentFramework.Examples.RFmxPulse
{
    /// <summary>Does the host's part for the Pulse plug-in: finds it through MEF, creates what the host creates and drives it.</summary>
    public sealed class PulseHost : IDisposable
    {
        /// <summary>
        /// Loaded by name with Assembly.Load, so the assembly must be resolvable from the
        /// application's probing paths.
        /// </summary>
        public const string PluginAssemblyName = "NationalInstruments.InstrumentFramework.RFmx.Pulse.Plugin";
        /// <summary>
        /// The part metadata key naming the toggle that must be on for that part to be composed.
        /// </summary>
        private const string RequiredFeatureToggle = "RequiredFeatureToggle";

        private readonly CompositionContainer _container;

        /// <summary>Composes the plug-in assembly, honouring each part's required feature toggle.</summary>
        public PulseHost(ComplexWaveform<ComplexSingle> input, string resourceName = "PXI1Slot2")
        {
            // A part is kept when it has no RequiredFeatureToggle metadata, or when the toggle it
            // names is enabled.
            var catalog = new FilteredCatalog(
                new AssemblyCatalog(Assembly.Load(PluginAssemblyName)),
                part => !part.Metadata.TryGetValue(RequiredFeatureToggle, out var toggle) || FeatureToggleManager.IsEnabled((string)toggle));
            _container = new CompositionContainer(catalog);
            // The first factory that has a measurement with mode name "Pulse" is used; if none has
            // one, ModeFactory is null.
            ModeFactory = _container.GetExportedValues<IModeFactory>()
                .FirstOrDefault(factory => factory.MeasurementFactories.Any(measurement => measurement.Metadata.ModeName == "Pulse"));
            // Without a factory the constructor returns early, leaving Session, the operations,
            // the attributes and Measurement null.
            if (ModeFactory == null)
            {
                return;
            }

            Session = new RFmxInstrMX(resourceName, string.Empty);
            // The input is connected before any operation is created, so every later acquisition
            // reads this record.
            Session.ConnectInput(input);
            ModeOperations = ModeFactory.CreateModeOperations();
            // Mode operations are initialised on the session before DriverOperations wraps both.
            ModeOperations.Initialize(string.Empty, Session);
            DriverOperations = new DriverOperations(Session, ModeOperations);

            var creationInfo = new AttributeCreationInfo();
            // ToList runs the CreateHostAttributes iterator once; without it each enumeration
            // would create new attribute instances, and those would differ from the ones in
            // Attributes.
            ModeAttributes = ModeFactory.CreateModeAttributes(creationInfo).Concat(CreateHostAttributes()).ToList();
            // Single throws unless the factory creates exactly one measurement.
            Measurement = ModeFactory.CreateMeasurements(ModeAttributes, ModeFactory.CreateModeMarkerCollection(), creationInfo).Single();
            // ToDictionary throws if a tag repeats across mode, measurement and result attributes.
            Attributes = ModeAttributes.Concat(Measurement.Attributes).Concat(Measurement.Results).ToDictionary(attribute => attribute.Tag);
            // Only mode attributes get the full dictionary as Context.
            foreach (var attribute in ModeAttributes)
            {
                attribute.Context = Attributes;
            }
        }

        public IModeFactory ModeFactory { get; }

        public RFmxInstrMX Session { get; }

        public IModeOperations ModeOperations { get; }

        public IDriverOperations DriverOperations { get; }

        public List<IDriverAttribute> ModeAttributes { get; }

        public IMeasurement Measurement { get; }

        /// <summary>Gets every attribute of the mode and its measurement by tag.</summary>
        public Dictionary<string, IDriverAttribute> Attributes { get; }

        /// <summary>Sets an attribute from "Tag=value" text; returns the refusal, or null when the value is kept.</summary>
        public string Apply(string setting)
        {
            // The split limit of 2 keeps any further '=' in the value: "A=b=c" sets A to "b=c".
            // Text without '=' or with an unknown tag is refused.
            var parts = setting.Split('=', 2);
            if (parts.Length != 2 || !Attributes.TryGetValue(parts[0], out var attribute))
            {
                return $"unknown setting '{setting}'";
            }

            // Argument, format and invalid-operation exceptions become refusal messages; any other
            // exception propagates.
            try
            {
                attribute.SetValue(parts[1]);
                return null;
            }
            catch (Exception exception) when (exception is ArgumentException || exception is FormatException || exception is InvalidOperationException)
            {
                return exception.Message;
            }
        }

        /// <summary>Presses the auto-level action; the level is set when the attributes are committed.</summary>
        public void PressAutoLevel()
        {
            ((ActionAttribute)Attributes["AutoLevel_ActionButton"]).Invoke();
        }

        /// <summary>Commits every attribute to the driver and measures, acquiring from the input or analyzing the record handed in.</summary>
        public int Run(ComplexWaveform<ComplexSingle> recordToAnalyze = null)
        {
            // The default measurement is enabled before the commit, then mode and measurement
            // attributes are committed; result attributes are not.
            ModeOperations.EnableDefaultMeasurement();
            foreach (var attribute in ModeAttributes.Concat(Measurement.Attributes))
            {
                attribute.Commit(DriverOperations);
            }

            Attributes["ReferenceLevel"].Query(DriverOperations);
            // The analyse path returns 0 without committing, initiating or waiting.
            if (recordToAnalyze != null)
            {
                ModeOperations.AnalyzeIQWaveform(recordToAnalyze);
                return 0;
            }

            // The selector addresses instance 0 of the PulseSignal capability.
            ModeOperations.GetSelectorString(new Dictionary<string, int> { { "PulseSignal", 0 } }, out var selectorString);
            var status = ModeOperations.Commit(selectorString);
            // Each step runs only if the previous one returned 0, so the first nonzero status is
            // returned; the wait uses a timeout of 10.
            status = status != 0 ? status : ModeOperations.Initiate();
            return status != 0 ? status : ModeOperations.WaitForMeasurementComplete(10, null);
        }

        /// <summary>Queries every result attribute from the driver.</summary>
        public void QueryResults()
        {
            foreach (var result in Measurement.Results)
            {
                result.Query(DriverOperations);
            }
        }

        /// <summary>Reads an IQ record: the sample rate on the first line, then one "I,Q" pair a line.</summary>
        public static ComplexWaveform<ComplexSingle> ReadIQFile(string path)
        {
            // Blank lines are dropped first, so the first non-blank line is the rate. For example,
            // "1e6" then "0.1,0.2" gives one sample (0.1, 0.2) at 1e-6 s spacing. The invariant
            // culture requires '.' as the decimal mark.
            var lines = File.ReadLines(path).Where(line => line.Trim().Length > 0).ToList();
            var sampleRate = double.Parse(lines[0], CultureInfo.InvariantCulture);
            var samples = lines.Skip(1).Select(line =>
            {
                var pair = line.Split(',');
                return new ComplexSingle(float.Parse(pair[0], CultureInfo.InvariantCulture), float.Parse(pair[1], CultureInfo.InvariantCulture));
            }).ToArray();
            return ComplexWaveform<ComplexSingle>.FromArray1D(samples, PrecisionWaveformTiming.CreateWithRegularInterval(1 / sampleRate));
        }

        /// <summary>
        /// Operations are disposed before the session they use, and the container last.
        /// </summary>
        public void Dispose()
        {
            ModeOperations?.Dispose();
            Session?.Dispose();
            _container.Dispose();
        }

        /// <summary>
        /// Builds the three attributes the factory leaves to the host, each bound through Signal to
        /// instance 0 of its repeated capability.
        /// </summary>
        private IEnumerable<IDriverAttribute> CreateHostAttributes()
        {
            var selectedPort = ModeFactory.SelectedPortAttributeInfo;
            var deembedding = ModeFactory.DeembeddingFilePathAttributeInfo;
            var limitedChange = ModeFactory.LimitedConfigurationChangeAttributeInfo;
            yield return AttributeFactory.CreateStringAttribute(AttributeAccess.ReadWrite, UpdateBehavior.UpdateImmediately, selectedPort.AttributeId, Signal(selectedPort), true, false, "Selected Port", selectedPort.Tag, string.Empty, new DefaultStateChecker(), string.Empty, true);
            yield return AttributeFactory.CreateStringAttribute(AttributeAccess.ReadWrite, UpdateBehavior.UpdateImmediately, deembedding.AttributeId, Signal(deembedding), true, false, "De-embedding File", deembedding.Tag, string.Empty, new DefaultStateChecker(), string.Empty, true);
            yield return AttributeFactory.CreateEnumAttribute(AttributeAccess.ReadWrite, UpdateBehavior.UpdateImmediately, limitedChange.AttributeId, Signal(limitedChange), true, false, "Limited Configuration Change", limitedChange.Tag, string.Empty, new DefaultStateChecker(), limitedChange.SupportedValues, 0L, true, false);
        }

        private static Dictionary<string, int> Signal(RFmxAttributeInfo info) => new Dictionary<string, int> { { info.RepeatedCapability, 0 } };
    }
}
