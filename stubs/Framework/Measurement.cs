// Stand-in for the host framework's measurement model (NationalInstruments.InstrumentFramework.RFSigAn and
// .RFmx.RFSigAn): the base measurement that creates its attributes, results, traces and result tables, the
// traces and their factory, axis information, markers and the waveforms traces carry.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;

namespace NationalInstruments.InstrumentFramework.RFSigAn
{
    /// <summary>A measurement of a mode.</summary>
    public interface IMeasurement
    {
        string Name { get; }

        string ShortName { get; }

        bool SupportsCompositeMeasurement { get; }

        IDriverAttribute MeasurementEnabledAttribute { get; }

        IMeasurementSettingsPanel SettingsPanel { get; }

        IEnumerable<IDriverAttribute> Attributes { get; }

        IEnumerable<IDriverAttribute> Results { get; }

        IEnumerable<ITrace> Traces { get; }

        IEnumerable<ITrace> DefaultVisibleTraces { get; }

        IEnumerable<IDriverAttribute> PrimaryResultsAttributes { get; }

        IEnumerable<IResultsTablesGrouping> ResultsTablesGroupings { get; }

        IEnumerable<string> GetDataCaptureConfigurationAttributesTag();
    }

    /// <summary>A trace of a measurement.</summary>
    public interface ITrace
    {
        string Name { get; }

        string ConfigurationKey { get; }

        /// <summary>Gets whether the trace's data is available with the present settings.</summary>
        bool Available { get; }

        IEnumerable<IDriverAttribute> DataAttributes { get; }

        /// <summary>Gets the data of the last fetch.</summary>
        object Data { get; }

        /// <summary>Fetches the data through the trace's fetch delegate and returns the status.</summary>
        int Fetch(IDriverOperations driverOperations);
    }

    /// <summary>One of a measurement's result tables.</summary>
    public interface IResultsTablesGrouping
    {
        string Name { get; }

        IEnumerable<IDriverAttribute> Results { get; }

        BaseMeasurementResultsFormatter Formatter { get; }
    }

    public interface IMarkerCollection
    {
        IList<double> MarkerPositions { get; }
    }

    public static class MarkerCollectionFactory
    {
        public static IMarkerCollection CreateDefaultMarkerCollection() => new MarkerCollection();

        private sealed class MarkerCollection : IMarkerCollection
        {
            public IList<double> MarkerPositions { get; } = new List<double>();
        }
    }

    /// <summary>A named set of x/y points.</summary>
    public sealed class PointWaveform
    {
        public PointWaveform(string name, Point[] points)
        {
            Name = name;
            Points = points;
        }

        public string Name { get; }

        public Point[] Points { get; }
    }

    /// <summary>A named array of samples with extra properties, such as the timing.</summary>
    public sealed class GenericWaveform<T>
    {
        public GenericWaveform(string name, T[] data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }

        public T[] Data { get; }

        public IDictionary<string, object> ExtendedProperties { get; } = new Dictionary<string, object>();
    }

    public enum AxisType
    {
        Linear,
        Logarithmic
    }

    public enum PlotType
    {
        XY,
        Timing
    }

    public interface IXAxisInformation
    {
        string Label { get; }

        AxisType AxisType { get; }

        Units Units { get; }
    }

    public interface IYAxisInformation : IXAxisInformation
    {
        double Minimum { get; }

        double Maximum { get; }
    }

    public static class AxisInformationFactory
    {
        public static IXAxisInformation CreateXAxisInformation(string label, AxisType axisType, Units units, IValueFormatter formatter)
        {
            return new AxisInformation(label, axisType, units, formatter, double.NaN, double.NaN);
        }

        public static IYAxisInformation CreateYAxisInformation(string label, AxisType axisType, Units units, IValueFormatter formatter, double minimum, double maximum)
        {
            return new AxisInformation(label, axisType, units, formatter, minimum, maximum);
        }

        private sealed record AxisInformation(string Label, AxisType AxisType, Units Units, IValueFormatter Formatter, double Minimum, double Maximum) : IYAxisInformation;
    }

    public static class AxisValueFormatterFactory
    {
        public static IValueFormatter CreateSIValueFormatter(int digits, bool trimZeros) => new SIValueFormatter(digits);

        public static IValueFormatter CreateDbUnitsValuePresenter() => new LogUnitsFormatter();
    }
}

namespace NationalInstruments.InstrumentFramework.RFmx.RFSigAn
{
    using NationalInstruments.InstrumentFramework.RFSigAn;

    /// <summary>A measurement: creates its attributes, results and traces, and its result tables when asked.</summary>
    public abstract class BaseMeasurement : IMeasurement
    {
        private IEnumerable<IResultsTablesGrouping> _resultsTablesGroupings;

        protected BaseMeasurement(IEnumerable<IDriverAttribute> modeAttributes, IMarkerCollection modeMarkerCollection, AttributeCreationInfo attributeCreationInfo)
        {
            Attributes = CreateAttributes().ToList();
            Results = CreateResults().ToList();
            AttributeCollections = CreateAttributeCollections(attributeCreationInfo).ToList();
            ResultCollections = CreateResultCollections().ToList();
            var modeAndMeasurementAttributes = modeAttributes.Concat(Attributes).ToList();
            Traces = CreateTraces(modeAndMeasurementAttributes, ResultCollections, modeMarkerCollection).ToList();

            var context = modeAndMeasurementAttributes.Concat(Results).GroupBy(attribute => attribute.Tag).ToDictionary(group => group.Key, group => group.First());
            foreach (var attribute in Attributes.Concat(Results).Concat(Traces.SelectMany(trace => trace.DataAttributes)))
            {
                attribute.Context = context;
            }
        }

        public abstract string Name { get; }

        public abstract string ShortName { get; }

        public virtual bool SupportsCompositeMeasurement => false;

        public abstract IDriverAttribute MeasurementEnabledAttribute { get; }

        public abstract IMeasurementSettingsPanel SettingsPanel { get; }

        public IEnumerable<IDriverAttribute> Attributes { get; }

        public IEnumerable<IDriverAttribute> Results { get; }

        public IEnumerable<IRepeatedAttributesCollection> AttributeCollections { get; }

        public IEnumerable<IRepeatedAttributesCollection> ResultCollections { get; }

        public IEnumerable<ITrace> Traces { get; }

        public virtual IEnumerable<ITrace> DefaultVisibleTraces => Traces;

        public abstract IEnumerable<IDriverAttribute> PrimaryResultsAttributes { get; }

        public IEnumerable<IResultsTablesGrouping> ResultsTablesGroupings => _resultsTablesGroupings ??= CreateResultsTablesGroupings().ToList();

        public abstract IEnumerable<IDriverAttribute> CreateAttributes();

        public abstract IEnumerable<IDriverAttribute> CreateResults();

        public abstract IEnumerable<string> GetDataCaptureConfigurationAttributesTag();

        public abstract IEnumerable<IRepeatedAttributesCollection> CreateAttributeCollections(AttributeCreationInfo attributeCreationInfo);

        public abstract IEnumerable<IRepeatedAttributesCollection> CreateResultCollections();

        public abstract IEnumerable<ITrace> CreateTraces(IEnumerable<IDriverAttribute> modeAttributes, IEnumerable<IRepeatedAttributesCollection> measurementResultCollections, IMarkerCollection markerCollection);

        protected abstract IEnumerable<IResultsTablesGrouping> CreateResultsTablesGroupings();

        protected IResultsTablesGrouping CreateResultsTablesGrouping(string name, IEnumerable<IDriverAttribute> results, IEnumerable<IRepeatedAttributesCollection> resultCollections, BaseMeasurementResultsFormatter formatter)
        {
            return new ResultsTablesGrouping(name, results.ToList(), formatter);
        }

        private sealed record ResultsTablesGrouping(string Name, IEnumerable<IDriverAttribute> Results, BaseMeasurementResultsFormatter Formatter) : IResultsTablesGrouping;
    }

    /// <summary>Lays a result table out: groups of result tags, and subgroups with display names.</summary>
    public abstract class BaseMeasurementResultsFormatter
    {
        public virtual bool UsePerformantDataGridForArrayResults => false;

        public abstract IReadOnlyDictionary<string, IEnumerable<string>> GetResultGroupings();

        public virtual IEnumerable<string> GetSubgroups(string groupIdentifier) => Enumerable.Empty<string>();

        public virtual IEnumerable<(string attributeIdentifier, string displayName)> GetAttributeIdentifierAndDisplayNamePairsForSubGroup(string subGroupIdentifier)
        {
            return Enumerable.Empty<(string, string)>();
        }

        protected IEnumerable<(string attributeIdentifier, string displayName)> GetAttributeIdentifierAndDisplayNamePairsForSubGroup(string subGroupIdentifier, Dictionary<string, List<(string attributeID, string name)>> subGroups)
        {
            return subGroups.TryGetValue(subGroupIdentifier, out var pairs) ? pairs : Enumerable.Empty<(string, string)>();
        }
    }

    /// <summary>A trace: available while its data and the measurement's enable attributes allow, fetched through its data attributes.</summary>
    public sealed class Trace : ITrace
    {
        private readonly List<IDriverAttribute> _availabilityAttributes;

        public Trace(string name, string configurationKey, IEnumerable<IDriverAttribute> dataAttributes, IEnumerable<IDriverAttribute> availabilityAttributes, IXAxisInformation xAxis = null, IYAxisInformation yAxis = null, PlotType plotType = PlotType.XY, IDriverAttribute referenceLevelAttribute = null)
        {
            Name = name;
            ConfigurationKey = configurationKey;
            DataAttributes = dataAttributes.ToList();
            _availabilityAttributes = availabilityAttributes.Where(attribute => attribute != null).ToList();
            XAxis = xAxis;
            YAxis = yAxis;
            PlotType = plotType;
            ReferenceLevelAttribute = referenceLevelAttribute;
        }

        public string Name { get; }

        public string ConfigurationKey { get; }

        public IEnumerable<IDriverAttribute> DataAttributes { get; }

        public IXAxisInformation XAxis { get; }

        public IYAxisInformation YAxis { get; }

        public PlotType PlotType { get; }

        /// <summary>Gets the attribute that places the trace's y axis, if any.</summary>
        public IDriverAttribute ReferenceLevelAttribute { get; }

        public bool Available => DataAttributes.All(attribute => attribute.Available) && _availabilityAttributes.All(attribute => attribute.Value is true);

        public object Data => DataAttributes.First().Value;

        public int Fetch(IDriverOperations driverOperations)
        {
            ReferenceLevelAttribute?.Query(driverOperations);
            foreach (var attribute in DataAttributes)
            {
                attribute.Query(driverOperations);
            }

            return DataAttributes.OfType<ITraceDataAttribute>().Select(attribute => attribute.Status).FirstOrDefault(status => status != 0);
        }
    }

    /// <summary>Creates the framework's traces.</summary>
    public static class TraceFactory
    {
        public static ITrace CreateAnalogWaveformArrayTrace(IDriverAttribute dataAttribute, IEnumerable<IDriverAttribute> availabilityAttributes, string name, string configurationKey, IXAxisInformation xAxis, IYAxisInformation yAxis, PlotType plotType)
        {
            return new Trace(name, configurationKey, new[] { dataAttribute }, availabilityAttributes, xAxis, yAxis, plotType);
        }

        public static ITrace CreatePointWaveformArrayTrace(IEnumerable<IDriverAttribute> dataAttributes, IEnumerable<IDriverAttribute> availabilityAttributes, string name, IXAxisInformation xAxis, IYAxisInformation yAxis, string configurationKey)
        {
            return new Trace(name, configurationKey, dataAttributes, availabilityAttributes, xAxis, yAxis);
        }

        /// <summary>The amplitude trace, whose y axis is placed at the reference level in the trace's unit.</summary>
        public static ITrace CreatePulseAmplitudeTrace(IDriverAttribute dataAttribute, IDriverAttribute referenceLevelInPowerUnitAttribute, IEnumerable<IDriverAttribute> availabilityAttributes, bool showMarkers, IMarkerCollection markerCollection, long channel, string name, string label, string configurationKey)
        {
            return new Trace(name, configurationKey, new[] { dataAttribute }, availabilityAttributes, referenceLevelAttribute: referenceLevelInPowerUnitAttribute);
        }

        public static ITrace CreateModAccTrace(IDriverAttribute dataAttribute, IEnumerable<IDriverAttribute> availabilityAttributes, string xAxisLabel, string name, string configurationKey, AxisType xAxisType, IYAxisInformation yAxis, PlotType plotType)
        {
            return new Trace(name, configurationKey, new[] { dataAttribute }, availabilityAttributes, AxisInformationFactory.CreateXAxisInformation(xAxisLabel, xAxisType, Units.Seconds, null), yAxis, plotType);
        }

        public static ITrace CreateModAccTrace(IDriverAttribute dataAttribute, IEnumerable<IDriverAttribute> availabilityAttributes, string xAxisLabel, string name, string configurationKey, AxisType xAxisType, PlotType plotType)
        {
            return CreateModAccTrace(dataAttribute, availabilityAttributes, xAxisLabel, name, configurationKey, xAxisType, null, plotType);
        }

        public static ITrace CreateIQVsTimeTrace(IEnumerable<IDriverAttribute> dataAttributes, IEnumerable<IDriverAttribute> availabilityAttributes, string name, string configurationKey)
        {
            return new Trace(name, configurationKey, dataAttributes, availabilityAttributes, plotType: PlotType.Timing);
        }

        public static ITrace CreateIVsTimeTrace(IEnumerable<IDriverAttribute> dataAttributes, IEnumerable<IDriverAttribute> availabilityAttributes, string name, string configurationKey)
        {
            return CreateIQVsTimeTrace(dataAttributes, availabilityAttributes, name, configurationKey);
        }

        public static ITrace CreateQVsTimeTrace(IEnumerable<IDriverAttribute> dataAttributes, IEnumerable<IDriverAttribute> availabilityAttributes, string name, string configurationKey)
        {
            return CreateIQVsTimeTrace(dataAttributes, availabilityAttributes, name, configurationKey);
        }
    }
}
