using NationalInstruments.RFmx.InstrMX;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Plugin;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using NationalInstruments.InstrumentFramework.RFmx.Pulse;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using rfsigan = NationalInstruments.InstrumentFramework.RFSigAn;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse
{
	/// <summary> Initializes RFmxPls specific mode behavior.</summary>
	[PartMetadata("RequiredFeatureToggle", "InstrumentFramework.RFSigAn.FeatureToggle.PulseMode")]
	public sealed class ModeFactory : NationalInstruments.InstrumentFramework.RFmx.Mode.IModeFactory
	{
		#region Constants

		private const string RegistryLocationForPulseCRuntime = @"RFmx\Pulse\C Runtime Support";
		private const string PackageNameForPulseRuntime = @"";
		private const double Weight = 200.0;

		#endregion

		#region Fields

		/// <summary>
		/// Null until the first read of MeasurementEnabledAttributeIdentifiersByName. After that
		/// read it holds the cached map, and it is never rebuilt.
		/// </summary>
		private Dictionary<string, int> _measurementEnabledAttributeIdentifiersByName;

		#endregion

		#region Properties

		/// <summary>
		/// MEF fills this during composition. Before that it is null, and every member that
		/// enumerates it throws NullReferenceException.
		/// </summary>
		[ImportMany]
		/// <summary>Gets or sets the MEF exports that represent measurement factories available for this mode.</summary>
		public IEnumerable<Lazy<NationalInstruments.InstrumentFramework.RFmx.Mode.IMeasurementFactory, NationalInstruments.InstrumentFramework.RFmx.Mode.IMeasurementFactoryInformation>> MeasurementFactories { get; set; }

		/// <summary>Gets the enabled attribute identifier by measurement name dictionary.</summary>
		public IDictionary<string, int> MeasurementEnabledAttributeIdentifiersByName
		{
			get
			{
				// The map is built only once. Factories composed after the first read never appear
				// in it.
				if (this._measurementEnabledAttributeIdentifiersByName == null)
				{
					this._measurementEnabledAttributeIdentifiersByName = new Dictionary<string, int>();

					// Only exports whose mode name equals "Pulse" exactly (case-sensitive ordinal
					// Equals) are kept. Reading factory.Value creates each lazy export.
					// Dictionary.Add throws ArgumentException if two Pulse factories report the
					// same measurement name.
					MeasurementFactories
					.Where(factory => factory.Metadata.ModeName.Equals("Pulse"))
					.ForEach(factory => this._measurementEnabledAttributeIdentifiersByName.Add(factory.Value.MeasurementName, factory.Value.MeasurementEnabledAttributeIdentifier));
				}

				return this._measurementEnabledAttributeIdentifiersByName;
			}
		}

		/// <summary>Gets a boolean indicating whether Streaming is supported in this Mode.</summary>
		public bool IsCaptureRawIQDataSupported
		{
			get { return true; }
		}

		/// <summary>Gets a boolean indicating whether Load Generation Configuration File is supported in this Mode.</summary>
		public bool IsImportGenerationConfigurationFileSupported
		{
			get { return false; }
		}

		/// <summary>Gets a boolean indicating whether ForceAllTraces is supported in this Mode.</summary>
		public bool IsForceAllTracesEnabledSupported
		{
			get { return true; }
		}

		/// <summary>Gets the persistentID and repeated capability of the SelectedPort attribute.</summary>
		public RFmxAttributeInfo SelectedPortAttributeInfo
		{
			// A new RFmxAttributeInfo is built on every read, so each caller, such as the settings
			// panel, gets its own instance.
			get { return new RFmxAttributeInfo(12587005, "PulseSignal", Internal.AttributeTag.SelectedPort.ToString()); }
		}

		/// <summary>Gets the persistentID and repeated capability of the DeembeddingFilePath attribute.</summary>
		public RFmxAttributeInfo DeembeddingFilePathAttributeInfo
		{
			get { return new RFmxAttributeInfo("PulseSignal", Internal.AttributeTag.DeembeddingFilePath.ToString()); }
		}

		/// <summary>Gets the persistentID and repeated capability of the LimitedConfigurationChange attribute.</summary>
		public RFmxEnumAttributeInfo LimitedConfigurationChangeAttributeInfo
		{
			// Built on every read with the default supported enum value pairs. Each ModeOperations
			// created here gets a separate instance.
			get { return new RFmxEnumAttributeInfo(12582926, "PulseSignal", LimitedConfigurationChangeAttribute.LimitedConfigurationChangeAttributeTag, Constants.DefaultLimitedConfigurationChangeAttributeSupportedEnumValuePairs); }
		}


		#endregion

		#region Methods

		/// <summary>Creates a mode specific implementation of the
		/// <see cref="NationalInstruments.InstrumentFramework.RFmx.Mode.IModeOperations"/> interface for this mode.</summary>
		public NationalInstruments.InstrumentFramework.RFmx.Mode.IModeOperations CreateModeOperations()
		{
			return new Internal.ModeOperations(LimitedConfigurationChangeAttributeInfo);
		}

		/// <summary>Creates mode attributes used for commit and fetch.</summary>
		/// <param name="attributeCreationInfo">The information required to create an attribute.</param>
		public IEnumerable<rfsigan.IDriverAttribute> CreateModeAttributes(rfsigan.AttributeCreationInfo attributeCreationInfo)
		{
			return Internal.ModeAttributes.CreateModeAttributes(attributeCreationInfo);
		}

		/// <summary>Creates mode repeated attribute collections.</summary>
		/// <param name="modeAttributes">The mode specific attributes.</param>
		public IEnumerable<rfsigan.IRepeatedAttributesCollection> CreateModeRepeatedAttributesCollections(IEnumerable<rfsigan.IDriverAttribute> modeAttributes)
		{
			// This mode exposes no repeated attribute collections, so modeAttributes is ignored
			// and an empty sequence is always returned.
			return Enumerable.Empty<rfsigan.IRepeatedAttributesCollection>();
		}

		/// <summary>Creates a mode specific implementation of the <see cref="rfsigan.IModeSettingsPanel"/> interface
		/// to be used when adding the mode to the settings panel.</summary>
		public rfsigan.IModeSettingsPanel CreateSettingsPanel()
		{
			return new Internal.ModeSettingsPanel(SelectedPortAttributeInfo, DeembeddingFilePathAttributeInfo);
		}

		/// <summary>Gets the mode attributes that override Driver attribute defaults.</summary>
		/// <param name="modeAttributesByTag">The mode attributes.</param>
		/// <param name="modeRepeatedAttributesCollectionsByIndexTag">The mode repeated attribute collections.</param>
		public IEnumerable<rfsigan.IDriverAttribute> GetAttributesThatOverrideDriverDefault(IDictionary<string, rfsigan.IDriverAttribute> modeAttributesByTag, IDictionary<string, rfsigan.IRepeatedAttributesCollection> modeRepeatedAttributesCollectionsByIndexTag)
		{
			// The repeated collections argument is ignored.
			// CreateModeRepeatedAttributesCollections always yields none for this mode.
			return Internal.ModeAttributes.GetAttributesThatOverrideDriverDefault(modeAttributesByTag);
		}

		/// <summary>Gets the mode attributes that needs to be queried in errored state.</summary>
		/// <param name="modeAttributesByTag">The mode attributes.</param>
		/// <param name="attributes">Actual attributes that need to be queried.</param>
		public IEnumerable<rfsigan.IDriverAttribute> GetAttributesThatNeedToBeQueriedInErroredState(IDictionary<string, rfsigan.IDriverAttribute> modeAttributesByTag, IEnumerable<rfsigan.IDriverAttribute> attributes)
		{
			return Internal.ModeAttributes.GetAttributesThatNeedTobeQueriedInErroredState(modeAttributesByTag, attributes);
		}

		/// <summary>Creates a mode specific <see cref="rfsigan.IMarkerCollection"/>.</summary>
		public rfsigan.IMarkerCollection CreateModeMarkerCollection()
		{
			// This mode adds no markers of its own and uses the shared default collection.
			return rfsigan.MarkerCollectionFactory.CreateDefaultMarkerCollection();
		}

		/// <summary>Creates all the requested measurements based on the measurement info.</summary>
		/// <param name="modeAttributes">Mode specific attributes.</param>
		/// <param name="modeMarkerCollection">Mode specific marker collection.</param>
		/// <param name="attributeCreationInfo">The information required to create an attribute.</param>
		public IEnumerable<rfsigan.IMeasurement> CreateMeasurements(IEnumerable<rfsigan.IDriverAttribute> modeAttributes, rfsigan.IMarkerCollection modeMarkerCollection, rfsigan.AttributeCreationInfo attributeCreationInfo)
		{
			var measurements = new List<rfsigan.IMeasurement>();

			// Every call creates fresh measurement instances, one per Pulse factory, in export
			// enumeration order. If no factory matches, the list is empty.
			foreach (var factory in this.GetSupportedMeasurementFactories())
			{
				measurements.Add(factory.Value.CreateMeasurement(modeAttributes, modeMarkerCollection, attributeCreationInfo));
			}

			return measurements;
		}

		/// <summary>Describes output data requirements.</summary>
		public IEnumerable<string> GetDataCaptureConfigurationAttributesTag()
		{
			return Internal.ModeAttributes.GetDataCaptureConfigurationAttributesTag();
		}

		/// <summary>Gets the list of supported measurements in Signal Analyzer for this mode.</summary>
		public IEnumerable<string> GetSupportedMeasurements()
		{
			List<string> measurements = new List<string>();

			// The order of names follows the same enumeration as CreateMeasurements, so index i
			// here names measurement i there.
			this.GetSupportedMeasurementFactories().ForEach(factory =>
			{
				measurements.Add(factory.Value.MeasurementName);
			});

			return measurements;
		}

		/// <summary>Gets the measurement factory exports that belong to this mode.</summary>
		private IEnumerable<Lazy<NationalInstruments.InstrumentFramework.RFmx.Mode.IMeasurementFactory, NationalInstruments.InstrumentFramework.RFmx.Mode.IMeasurementFactoryInformation>> GetSupportedMeasurementFactories()
		{
			// The "Pulse" literal must match the one in
			// MeasurementEnabledAttributeIdentifiersByName and the mode name the Pulse measurement
			// factory exports with. Otherwise the factory is filtered out of both.
			return MeasurementFactories.Where(factory => factory.Metadata.ModeName.Equals("Pulse"));
		}


		#endregion
	}
}
