using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.RFmx.Mode;
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Pulse;
using NationalInstruments.InstrumentFramework.RFSigAn;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Pulse
{
	/// <summary>Initializes measurement specific behavior.</summary>
	[ExportMeasurementFactoryAttribute("Pulse", "Pulse")]
	public sealed class MeasurementFactory : IMeasurementFactory
	{
		/// <summary>Gets the measurement name.</summary>
		public string MeasurementName
		{
			// ModeFactory uses this name as the dictionary key, so it must differ from every other
			// Pulse measurement name.
			get { return NationalInstruments.InstrumentFramework.RFmx.Pulse.Pulse.Internal.Measurement.MeasurementName; }
		}

		/// <summary>Gets the measurement enabled attribute identifier.</summary>
		public int MeasurementEnabledAttributeIdentifier
		{
			// This identifier is the value ModeFactory stores under MeasurementName.
			get { return NationalInstruments.InstrumentFramework.RFmx.Pulse.Pulse.Internal.Measurement.MeasurementEnabledAttributeIdentifier; }
		}

		/// <summary>
		/// Creates the measurement.
		/// </summary>
		/// <param name="modeAttributes">The list of mode attributes.</param>
		/// <param name="modeMarkerCollection">The marker collection to be used by the measurement.</param>
		/// <param name="attributeCreationInfo">The information required to create an attribute.</param>
		public IMeasurement CreateMeasurement(IEnumerable<IDriverAttribute> modeAttributes, IMarkerCollection modeMarkerCollection, AttributeCreationInfo attributeCreationInfo)
		{
			// Every call returns a new instance. ModeFactory.CreateMeasurements calls this once
			// for each request.
			return new NationalInstruments.InstrumentFramework.RFmx.Pulse.Pulse.Internal.Measurement(modeAttributes, modeMarkerCollection, attributeCreationInfo);
		}
	}
}
