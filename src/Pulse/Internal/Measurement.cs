using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal;
using NationalInstruments.InstrumentFramework.RFSigAn;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Pulse.Internal
{
    // Contains the properties providing information about a measurement
    internal sealed class Measurement : BaseMeasurement
    {
        private readonly IMeasurementSettingsPanel _settingsPanel;

        // A string that is used for casting the measurement enabled attribute. 
        private readonly string _measurementEnabledTag =  AttributeTag.Pulse_MeasurementEnabled.ToString();

        // The attribute which enables or disables the measurement 
        private IDriverAttribute _measurementEnabledAttribute;

        // List of attributes that will be contained in the Results to Table Panel 
        private IEnumerable<IDriverAttribute> _results;

        // List of attributes in which the repeated capability is measurement point reference
        private static readonly AttributeTag[] _attributesForDataCaptureConfiguration
            = new AttributeTag[]
            {
                AttributeTag.Pulse_DetectionThreshold, 
                AttributeTag.Pulse_MeasurementPointReference,
                AttributeTag.Pulse_MeasurementPointOffset,
                AttributeTag.Pulse_Stability_FrequencyErrorCompensation
            };

        // Used for default results populating
        private static readonly IEnumerable<IRepeatedAttributesCollection> _emptyResultCollections = Enumerable.Empty<IRepeatedAttributesCollection>();

        // Constructor creates the settings panel
        public Measurement(IEnumerable<IDriverAttribute> modeAttributes, IMarkerCollection modeMarkerCollection, AttributeCreationInfo attributeCreationInfo)
            : base(modeAttributes, modeMarkerCollection, attributeCreationInfo)
        {
            _settingsPanel = new SettingsPanel();
        }
        
        // MeasurementName
        public static string MeasurementName
        {
            get 
            {
                return Resources.Strings.PulseMeasurementName;
            }
        }

        // attribute id for MeasurementEnabledAttribute
        public static int MeasurementEnabledAttributeIdentifier
        {
            get 
            {
                // This is a fixed constant and is not read from the attribute created for
                // _measurementEnabledTag.
                return 12587008;
            }
        }
        
        // measurement name 
        public override string Name
        {
            get
            {
                return MeasurementName;
            }
        }

        // shortened measurement name 
        public override string ShortName
        {
            get
            {
                return Resources.Strings.PulseMeasurementShortName;
            }
        }

        // Supports framework feature for composite measurements
        public override bool SupportsCompositeMeasurement
        {
            get
            {
                return true;
            }
        }
        
        //Attribute that enables and disables the measurement
        public override IDriverAttribute MeasurementEnabledAttribute
        {
            get
            {                
                return _measurementEnabledAttribute;
            }
        }

        // The settings panel for the measurement
        public override IMeasurementSettingsPanel SettingsPanel
        {
            get { return _settingsPanel; }
        }

        // Provides initial visibility of traces
        public override IEnumerable<ITrace> DefaultVisibleTraces
        {
            // If no trace is available, nothing is visible at first and the result is empty rather
            // than an error.
            get 
            {
                // Only the first available trace will be initially visible
                return Traces.Where(trace => trace.Available).Take(1);
            }
        }

        // All primary results attributes
        public override IEnumerable<IDriverAttribute> PrimaryResultsAttributes
        {
            get
            {
                // This measurement reports no primary results, so callers always get an empty
                // sequence.
                return Enumerable.Empty<IDriverAttribute>();
            }
        }

        //Used to create the IDriverAttributes passed to the constructor 
        public override IEnumerable<IDriverAttribute> CreateAttributes()
        {
            IEnumerable<IDriverAttribute> attributes = MeasurementAttributes.CreateMeasurementAttributes();

            // This is the only place the enabled attribute is assigned, so
            // MeasurementEnabledAttribute returns null until CreateAttributes has run.
            _measurementEnabledAttribute = AttributeUtility.GetAttributeFromTag(attributes, _measurementEnabledTag);

            return attributes;
        }

        // Used to create the IDriverAttribute results passed to the constructor
        public override IEnumerable<IDriverAttribute> CreateResults()
        {
            _results = MeasurementResults.CreateMeasurementResults();
            // The list is kept so CreateResultsTablesGroupings can split it later. A second call
            // replaces the earlier list.
            return _results;
        }
        
        // Required method that will return a list of tags for use in referencing Data Capture Configuration Attributes
        public override IEnumerable<string> GetDataCaptureConfigurationAttributesTag()
        {
            // The enum names are the tag strings, so they must match the tags of the created
            // attributes. This yields four tags, and Select re-projects them on each enumeration.
            return _attributesForDataCaptureConfiguration.Select(x => x.ToString());
        }

        // Used to create the IRepeatedAttributesCollection objects passed to the constructor
        public override IEnumerable<IRepeatedAttributesCollection> CreateAttributeCollections(AttributeCreationInfo attributeCreationInfo)
        {
            // This measurement has no repeated attribute collections, so attributeCreationInfo is
            // not used.
            return Enumerable.Empty<IRepeatedAttributesCollection>();
        }

        // Used to create the IRepeatedAttributeCollection results passed to the constructor
        public override IEnumerable<IRepeatedAttributesCollection> CreateResultCollections()
        {
            // The same static empty instance is returned every time and is also passed to both
            // result groupings.
            return _emptyResultCollections;
        }

        // Used to create the ITrace objects that are passed to the constructor
        public override IEnumerable<ITrace> CreateTraces(IEnumerable<IDriverAttribute> modeAttributes, IEnumerable<IRepeatedAttributesCollection> measurementResultCollections, IMarkerCollection markerCollection)
        {
            return MeasurementTraces.CreateMeasurementTraces(modeAttributes, measurementResultCollections, markerCollection);
        }

        // Creates a collection of IResultsTablesGrouping
        protected override IEnumerable<IResultsTablesGrouping> CreateResultsTablesGroupings()
        {
            MeasurementResultsFormatter formatter = new MeasurementResultsFormatter();
            var perPulseResultsFormatter = new PerPulseMeasurementResultsFormatter();

            // _results is set only by CreateResults, so that must run before this method or Where
            // throws on null. Each result goes into exactly one of the two lists: per-pulse arrays
            // of double here, everything else in the summary below.
            var perPulseScalarResults = _results.Where(attribute => attribute is IArrayAttribute<double>).ToList();
            var summaryResults = _results.Where(attribute => !(attribute is IArrayAttribute<double>)).ToList();
            
            // The per-pulse grouping is listed before the summary grouping. Both pass the shared
            // empty collection because this measurement has no repeated result collections.
            return new List<IResultsTablesGrouping>()
            {
                CreateResultsTablesGrouping(Resources.Strings.PerPulseResults, perPulseScalarResults, _emptyResultCollections, perPulseResultsFormatter),
                CreateResultsTablesGrouping(Resources.Strings.ResultsSummary, summaryResults, _emptyResultCollections, formatter),
            };
        }
    }
}
