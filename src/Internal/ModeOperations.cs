using System;
using System.Collections.Generic;
using System.Windows;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Plugin;
using NationalInstruments.InstrumentFramework.RFmx.Mode;
using NationalInstruments.InstrumentFramework.RFmx.Pulse.Resources;
using NationalInstruments.InstrumentFramework.RFmx.RFSigAn;
using NationalInstruments.InstrumentFramework.RFSigAn;
using NationalInstruments.RFmx.InstrMX;
using NationalInstruments.RFmx.PulseMX;

namespace NationalInstruments.InstrumentFramework.RFmx.Pulse.Internal
{
    /// <summary>
    /// Binds one RFmxPulseMX signal configuration and tracks two results. The active result is the
    /// one the session reports as active. The current result is the one reads, fetches and waits go
    /// to, and ChangeResult can move it away from the active one.
    /// </summary>
    internal sealed class ModeOperations : IModeOperationsInternal, IModeOperations
    {
        #region Private Fields

        /// <summary>
        /// Until a signal is initialized, the signal name and both results are empty, so the
        /// selector strings built from them hold empty names.
        /// </summary>
        private string _activeSignalName = "";
        private Result _currentResult = new Result(string.Empty, ResultType.Named);
        private Result _activeResult = new Result(string.Empty, ResultType.Named);

        #endregion Private Fields

        #region Public Constructor

        public ModeOperations(RFmxAttributeInfo limitedConfigurationChangeAttributeInfo)
        {
            LimitedConfigurationChangeAttributeInfo = limitedConfigurationChangeAttributeInfo;
        }

        #endregion Public Constructor

        #region Public Properties

        public RFmxInstrMXPersonalities PersonalityID { get; } = RFmxInstrMXPersonalities.Pulse;

        #endregion Public Properties

        #region IModeOperations Members

        /// <summary>Gets the configuration name of the active signal.</summary>
        /// <value>The configuration name of the active signal.</value>
        public string ActiveSignalName
        {
            get { return _activeSignalName; }
        }

        /// <summary>Gets the name of the result whose result attributes can be read or written.</summary>
        /// <value>The name of the result whose result attributes can be read or written.</value>
        public string CurrentResultName
        {
            get { return _currentResult.ResultName; }
        }

        /// <summary>Gets the current result.</summary>
        /// <value>The current result.</value>
        public Result CurrentResult
        {
            get { return _currentResult; }
        }

        /// <summary>
        /// Pulse mode never reports a cached result.
        /// </summary>
        public bool CachedResultAvailable
        {
            get { return false; }
        }

        /// <summary>Gets information about the Limited Configuration RFmx Attribute.</summary>
        /// <value>Information about the mode specific Limited Configuration Change attribute.</value>
        public RFmxAttributeInfo LimitedConfigurationChangeAttributeInfo { get; }

        #endregion IModeOperations Members

        #region Private Properties

        /// <summary>
        /// Gets or sets the signal configuration for Mode operations.
        /// </summary>
        /// <value>The signal configuration to use Mode.</value>
        private RFmxPulseMX Pulse { get; set; }

        #endregion Private Properties

        #region Public Methods

        /// <summary>Initializes the signal configuration for the mode.</summary>
        /// <param name="instrSession">The instrument session.</param>
        /// <param name="signalName">The signal configuration name.</param>
        public void Initialize(string signalName, RFmxInstrMX instrSession)
        {
            ChangeSignalConfigurationName(signalName, instrSession);
        }

        /// <summary>
        /// In monitor mode the result comes from the caller, and the session is never asked for the
        /// active result. Active and current are both set to it.
        /// </summary>
        public void InitializeForMonitorMode(string signalName, Result result, RFmxInstrMX instrSession)
        {
            _activeSignalName = signalName;
            // A null or empty name selects the session's default pulse signal configuration
            // through the overload without a name.
            if (string.IsNullOrEmpty(signalName) || signalName.Equals(string.Empty))
            {
                Pulse = instrSession.GetPulseSignalConfiguration();
            }
            else
            {
                Pulse = instrSession.GetPulseSignalConfiguration(signalName);
            }
            _activeResult = result;
            _currentResult = result;
        }

        /// <summary>Changes the signal configuration for the mode.</summary>
        /// <param name="newSignalName">New name of the signal.</param>
        /// <param name="instrSession">The instrument session.</param>
        public void ChangeSignalConfigurationName(string newSignalName, RFmxInstrMX instrSession)
        {
            // The name is stored before the state query because the selector string is built from
            // ActiveSignalName.
            _activeSignalName = newSignalName;
            // Starts as Invalid so that if the state query throws, the code below falls back to an
            // empty active result.
            RFmxInstrMXSignalConfigurationState stateOfFirstSignal = RFmxInstrMXSignalConfigurationState.Invalid;

            if (string.IsNullOrEmpty(newSignalName) || newSignalName.Equals(string.Empty))
            {
                Pulse = instrSession.GetPulseSignalConfiguration();
            }
            else
            {
                Pulse = instrSession.GetPulseSignalConfiguration(newSignalName);
            }
            // Any exception from the state query is dropped, and the signal is then treated as not
            // warm-started.
            try
            {
                var selectorString = SelectorStringUtility.BuildSignalString(ActiveSignalName);
                instrSession.GetSignalConfigurationState(selectorString, PersonalityID, out stateOfFirstSignal, out _);
            }
            catch (Exception)
            {
            }

            // Only a warm-started signal is asked for its active result name. In every other state
            // the active result has an empty name.
            if (stateOfFirstSignal == RFmxInstrMXSignalConfigurationState.WarmStarted)
            {
                _activeResult = new Result(GetActiveResultName(instrSession), ResultType.Named);
            }
            else
            {
                _activeResult = new Result(string.Empty, ResultType.Named);
            }
            // Resets the current result to the active one, which drops any earlier ChangeResult.
            _currentResult = _activeResult;
        }

        public int EnableDefaultMeasurement()
        {
            return Pulse.SelectMeasurements(string.Empty, RFmxPulseMXMeasurementTypes.Timing, true);
        }

        /// <summary>Performs an autolevel operation.</summary>
        /// <param name="measurementInterval">The measurement interval.</param>
        /// <param name="measurementBandwidth">The measurement bandwidth.</param>
        public void AutoLevel(double measurementInterval, double measurementBandwidth)
        {
            // This method takes interval then bandwidth, but the call passes bandwidth before
            // interval. Keep this order when editing either signature.
            Pulse.AutoLevel(string.Empty, measurementBandwidth, measurementInterval, out _);
        }

        /// <summary>Returns a string with all RFmx selected ports.</summary>
        /// <param name="selectedPorts">String containing a comma-separated list of RFmx selected port names.</param>
        public void GetSelectedPorts(out string selectedPorts)
        {
            Pulse.GetSelectedPorts(string.Empty, out selectedPorts);
        }

        /// <summary>Changes the result for the mode according to the result name.</summary>
        /// <param name="newResult">The new result.</param>
        public void ChangeResult(Result newResult)
        {
            // Only the current result changes. The active result, and therefore the ordering in
            // GetAllResults, stays the same.
            _currentResult = newResult;
        }

        /// <summary>Gets all the results for the mode (except the temporary results).</summary>
        /// <returns>
        /// A list of <see cref="Result" /> objects, containing all the result names.
        /// </returns>
        /// <remarks>
        /// In addition to the result names obtained from RFmx, all instruments add "**Result" to the list of result names.
        /// The "**Result" is a place holder for the result name that a user is currently configuring in measurement studio, but has not
        /// yet initiated.
        /// In addition when there is no active result, an empty string is inserted in the list of results.
        /// This is necessary because operations like enable measurement expect the first result in the list to be the active result, if there is one.
        /// </remarks>
        public IEnumerable<Result> GetAllResults()
        {
            // These defaults are used when the query throws. No named results and no "Result"
            // entry are produced, and only the active result is returned.
            var resultNames = new string[0];
            var nonNamedResults = false;
            try
            {
                Pulse.GetAllNamedResultNames(string.Empty, out resultNames, out nonNamedResults);
            }
            catch (Exception)
            {
                // Seeing this error when Signal being used is disabled/deleted
                // if error is from RFmX then we dont want to print exception.
            }
            var results = new List<Result>();
            foreach (var resultName in resultNames)
            {
                // check if the result name is same as active result name if not then it is an temp result.
                ResultType resultType = resultName.Equals(_activeResult.ResultName) ? ResultType.Named : ResultType.Temporary;
                // A name counts as Named only when it equals the active result name, and every
                // other name counts as Temporary.
                results.Add(new Result(resultName, resultType));
            }
            // If there are non-named results, for pulse we need to assume the result name.
            if (nonNamedResults)
            {
                // A result with no name is listed under the fixed name "Result" and the label
                // "**Result", with the same Named or Temporary rule.
                const string resultName = "Result";
                ResultType resultType = resultName.Equals(_activeResult.ResultName) ? ResultType.Named : ResultType.Temporary;
                results.Add(new Result(resultName, "**Result", resultType));
            }

            // Remove the Result on which configurations are currently being done on GUI, as it is inserted on the top of the list.
            results.RemoveWhere(result => result.ResultName.Equals(_activeResult.ResultName));

            // Insert the active result as the first result in the list. This is important because operations like enable measurements expect the first result to be the active result.
            results.Insert(0, _activeResult);
            // The list always has at least one entry, and index 0 is the active result even when
            // its name is empty. A returned entry with the same name was removed, so the active
            // result appears only once.
            return results;
        }

        /// <summary>Stops initiated acquisition and returns measurements to an idle state.</summary>
        /// <param name="selectorString">The selector string.</param>
        /// <returns>The return code from the RFmx call.</returns>
        public int AbortMeasurements(string selectorString)
        {
            return Pulse.AbortMeasurements(selectorString);
        }

        /// <summary>Commits all the configured configuration attributes to the hardware.</summary>
        /// <param name="selectorString">The selector string.</param>
        /// <returns>The return code from the RFmx call.</returns>
        public int Commit(string selectorString)
        {
            return Pulse.Commit(selectorString);
        }

        /// <summary>Blocks the caller until all the measurements started through RFmx are completed on the specified result.</summary>
        /// <param name="timeout">A timeout to wait for acquisition to complete.</param>
        /// <param name="notificationCollection">The notification collection.</param>
        /// <returns>The return code from the RFmx call.</returns>
        public int WaitForMeasurementComplete(double timeout, IInstrumentNotificationCollection notificationCollection)
        {
            // Waits on the current result, not a selector from the caller, so call ChangeResult
            // first to wait on another result.
            return Pulse.WaitForMeasurementComplete(RFmxPulseMX.BuildResultString(CurrentResultName), timeout);
        }
        /// <summary>Dispose of the unmanaged resources.</summary>
        public void Dispose()
        {
            // Setting the property to null makes a second Dispose do nothing. Any other member
            // called after Dispose dereferences null.
            if (Pulse != null)
            {
                Pulse.Dispose();
                Pulse = null;
            }
        }

        /// <summary>Gets the selector string.</summary>
        /// <param name="selectorStringDictionary">The selector string dictionary.</param>
        /// <param name="value">The value.</param>
        /// <param name="selectorStringActionBuilder">Class containing a list of delegates methods to be called
        /// to contruct the selector string.</param>
        /// <returns></returns>
        public int GetSelectorString(IDictionary<string, int> selectorStringDictionary, out string value, SelectorStringActionBuilder selectorStringActionBuilder = null)
        {
            // Without a builder an empty action list is used, so only the signal and result
            // specifiers can end up in the string.
            var selectorString = GetStringSpecifiers(selectorStringDictionary, selectorStringActionBuilder?.ModeSelectorStringAppendActions ?? new List<SelectorStringActionBuilder.ModeSelectorStringBuilderDelegate>());

            foreach (var dictEntry in selectorStringDictionary)
            {
                // Keys other than the signal and result specifiers are only logged. They add
                // nothing to the string, and the method still returns 0.
                if (!dictEntry.Key.Equals(Constants.SignalSpecifier) && !dictEntry.Key.Equals(Constants.ResultsSpecifier))
                {
                    // A KeyValuePair prints as "[key, value]", for example "[foo, 2]".
                    Log.ReportErrorInternal(0u, "Could not find prefix for the specifier: '" + dictEntry.ToString() + "'.");
                }
            }

            value = selectorString;
            return 0;
        }

        /// <summary>
        /// Gets the snapshot string specifiers.
        /// </summary>
        /// <param name="selectorStringDictionary">The selector string dictionary.</param>
        /// <param name="selectorString">The selector string.</param>
        public void GetSnapshotStringSpecifiers(IDictionary<string, int> selectorStringDictionary, ref string selectorString)
        {
            // This adds the snapshot result only when the signal is requested and the result is
            // not. When the result key is present, GetStringSpecifiers already appends it, and
            // this avoids a second result specifier.
            if (_currentResult.IsSnapshot() && selectorStringDictionary.ContainsKey(Constants.SignalSpecifier) && !selectorStringDictionary.ContainsKey(Constants.ResultsSpecifier))
            {
                var resultName = CurrentResult.SnapshotResultName;
                selectorString = SelectorStringUtility.AppendSelectorString(selectorString, RFmxPulseMX.BuildResultString(resultName));
            }
        }

        /// <summary>Starts a new measurement.</summary>
        /// <returns>The return code from the RFmx call.</returns>
        public int Initiate()
        {
            // Runs on the current result with an empty selector, so the signal bound to Pulse is
            // used.
            return Pulse.Initiate(string.Empty, CurrentResultName);
        }

        /// <summary>Configures the frequency start and stop values for the given mode.</summary>
        /// <param name="selectorString">The selector string to select the signal and result.</param>
        /// <param name="startFrequency">Start frequency.</param>
        /// <param name="stopFrequency">Stop frequency.</param>
        /// <returns>The return code from the RFmx call.</returns>
        public int ConfigureFrequencyStartStop(string selectorString, double startFrequency, double stopFrequency)
        {
            // This method is currently not required for this mode.
            return 0;
        }

        /// <summary>Resets the attribute to its default value.</summary>
        /// <param name="selectorString">The selector string.</param>
        /// <param name="identifier">The Identifier.</param>
        /// <returns>The return code from the RFmx call.</returns>
        public int ResetAttribute(string selectorString, int identifier)
        {
            // The signal specifier is removed because Pulse is already bound to the signal. The
            // identifier is cast to RFmxPulseMXPropertyId without checking that it names a pulse
            // property.
            return Pulse.ResetAttribute(SelectorStringUtility.RemoveSignalSpecifierFromSelectorString(selectorString), (RFmxPulseMXPropertyId)identifier);
        }

        /// <summary>Imports data from a file.</summary>
        /// <param name="filePath">Path to the file.</param>
        /// <returns>The return code from the RFmx call.</returns>
        public int ImportGenerationConfiguration(string filePath)
        {
            // This is not a valid operation for this mode. Method is left only to satisfy Interface.
            return 0;
        }

        /// <summary>Checks if the measurement is complete.</summary>
        /// <returns> true if the measurement is complete else false </returns>
        public bool IsMeasurementDone()
        {
            // Checks the current result, like WaitForMeasurementComplete.
            Pulse.CheckMeasurementStatus(RFmxPulseMX.BuildResultString(CurrentResultName), out var isDone);
            return isDone;
        }

        /// <summary>Sends the software trigger to the instrument.</summary>
        public void SendSoftwareEdgeTrigger()
        {
            Pulse.SendSoftwareEdgeTrigger();
        }

        /// <summary>Analyzes the given spectrum waveform.</summary>
        /// <param name="spectrum">Spectrum to be analyzed.</param>
        public void AnalyzeSpectrumWaveform(Spectrum<float> spectrum)
        {
            // Pulse analysis needs IQ data, so spectrum input always throws.
            throw new Exception(NationalInstruments.InstrumentFramework.RFSigAn.Resources.Strings.SpectrumDataNotSupported);
        }

        public void AnalyzeIQWaveform(ComplexWaveform<ComplexSingle> waveform)
        {
            // Analyzes into the current result, so ChangeResult decides where the analysis results
            // land.
            Pulse.AnalyzeIQ1Waveform(string.Empty, CurrentResultName, waveform, true, 0);
        }

        /// <summary>Fetches IQ trace data from the measurement.</summary>
        /// <param name="selectorString">The selector string.</param>
        /// <param name="timeout">Timeout in seconds.</param>
        /// <param name="dataArray">Represents IQ Power Edge data from the measurement.</param>
        /// <returns>The return code from the RFmx call.</returns>
        public int FetchIQTrace(string[] selectorString, double timeout, out IEnumerable<GenericWaveform<ComplexSingle>> dataArray)
        {
            ComplexWaveform<ComplexSingle> waveform = null;
            // Only the first selector in the array is used. It must contain a result specifier if
            // anything other than the default result is wanted.
            var status = Pulse.Pulse.Results.FetchIQTrace(SelectorStringUtility.RemoveSignalSpecifierFromSelectorString(selectorString[0]), timeout, ref waveform);
            // The trace takes the raw samples of the fetched waveform and the shared trace label.
            var genericWaveform = new GenericWaveform<ComplexSingle>(NationalInstruments.InstrumentFramework.RFSigAn.Resources.Strings.TraceLabel, waveform.GetRawData());
            // The timing is kept under the key "PrecisionWaveformTiming", and readers must look it
            // up by that exact key.
            genericWaveform.ExtendedProperties.Add("PrecisionWaveformTiming", waveform.PrecisionTiming);
            dataArray = new List<GenericWaveform<ComplexSingle>> { genericWaveform };
            return status;
        }

        /// <summary>Fetches Pulse to Pulse Stability trace data from the measurement.</summary>
        /// <param name="selectorStrings">The selector strings.</param>
        /// <param name="timeout">Timeout in seconds.</param>
        /// <param name="pulseToPulseStabilityTraces">Represents the Pulse to Pulse Stability data from the measurement.</param>
        /// <returns>The return code from the RFmx call.</returns>
        public int FetchPulseToPulseStabilityTrace(string[] selectorStrings, double timeout, out IEnumerable<PointWaveform> pulseToPulseStabilityTraces)
        {
            Int32[] pulseIndex = null;
            Double[] amplitudeStability = null;
            Double[] phaseStability = null;
            Double[] totalStability = null;
            // Only the first selector is used. The four arrays are filled by the fetch, and
            // pulseIndex supplies the X values for all three traces.
            var status = Pulse.Pulse.Results.FetchPulseToPulseStabilityTrace(SelectorStringUtility.RemoveSignalSpecifierFromSelectorString(selectorStrings[0]), timeout, ref pulseIndex, ref amplitudeStability, ref phaseStability, ref totalStability);
            // The order is amplitude, phase, total, each one pairing a pulse index with a
            // stability value.
            pulseToPulseStabilityTraces = new[]
            {
                new PointWaveform(Strings.AmplitudeStability, CreatePulseToPulseStabilityTraceArray(pulseIndex, amplitudeStability)),
                new PointWaveform(Strings.PhaseStability, CreatePulseToPulseStabilityTraceArray(pulseIndex, phaseStability)),
                new PointWaveform(Strings.TotalStability, CreatePulseToPulseStabilityTraceArray(pulseIndex, totalStability)),
            };
            return status;
        }

        /// <summary>Fetches Pulse Stability trace data from the measurement.</summary>
        /// <param name="selectorString">The selector string.</param>
        /// <param name="timeout">Timeout in seconds.</param>
        /// <param name="analogWaveforms">Represents the Pulse Stability data from the measurement.</param>
        /// <returns>The return code from the RFmx call.</returns>
        public int FetchPulseStabilityTrace(string[] selectorString, double timeout, out AnalogWaveform<float>[] analogWaveforms)
        {
            AnalogWaveform<float> amplitudeStability = null;
            AnalogWaveform<float> phaseStability = null;
            AnalogWaveform<float> totalStability = null;
            // Index 0 is amplitude, 1 is phase and 2 is total. The other stability fetches below
            // use the same order, and callers read by index.
            analogWaveforms = new AnalogWaveform<float>[3];
            var status = Pulse.Pulse.Results.FetchStabilityTrace(SelectorStringUtility.RemoveSignalSpecifierFromSelectorString(selectorString[0]), timeout, ref amplitudeStability, ref phaseStability, ref totalStability);

            analogWaveforms[0] = amplitudeStability;
            analogWaveforms[1] = phaseStability;
            analogWaveforms[2] = totalStability;
            return status;
        }

        public int FetchBurstSelectedPositionStabilityTrace(string[] selectorString, double timeout, out AnalogWaveform<float>[] analogWaveforms)
        {
            analogWaveforms = new AnalogWaveform<float>[3];
            AnalogWaveform<float> amplitudeStability = null;
            AnalogWaveform<float> phaseStability = null;
            AnalogWaveform<float> totalStability = null;
            var status = Pulse.Pulse.Results.FetchBurstSelectedPositionStabilityTrace(SelectorStringUtility.RemoveSignalSpecifierFromSelectorString(selectorString[0]), timeout, ref amplitudeStability, ref phaseStability, ref totalStability);
            analogWaveforms[0] = amplitudeStability;
            analogWaveforms[1] = phaseStability;
            analogWaveforms[2] = totalStability;
            return status;
        }

        /// <summary>Fetches Frequency trace data from the measurement.</summary>
        /// <param name="selectorString">The selector string.</param>
        /// <param name="timeout">Timeout in seconds.</param>
        /// <param name="frequency">Frequency data from the measurement.</param>
        /// <returns>The return code from the RFmx call.</returns>
        public int FetchFrequencyTrace(string selectorString, double timeout, ref AnalogWaveform<float> frequency)
        {
            return Pulse.Pulse.Results.FetchFrequencyTrace(SelectorStringUtility.RemoveSignalSpecifierFromSelectorString(selectorString), timeout, ref frequency);
        }

        /// <summary>Fetches Phase Wrapped trace data from the measurement.</summary>
        /// <param name="selectorString">The selector string.</param>
        /// <param name="timeout">Timeout in seconds.</param>
        /// <param name="phase">Represents Phase Wrapped data from the measurement.</param>
        /// <returns>The return code from the RFmx call.</returns>
        public int FetchPhaseWrappedTrace(string selectorString, double timeout, ref AnalogWaveform<float> phase)
        {
            return Pulse.Pulse.Results.FetchPhaseWrappedTrace(SelectorStringUtility.RemoveSignalSpecifierFromSelectorString(selectorString), timeout, ref phase);
        }

        /// <summary>Fetches Multiple Measurement Points Stability trace data from the measurement.</summary>
        /// <param name="selectorString">The selector string.</param>
        /// <param name="timeout">Timeout in seconds.</param>
        /// <param name="analogWaveforms">Represents Multiple Measurement Points Stability data from the measurement.</param>
        /// <returns>The return code from the RFmx call.</returns>
        public int FetchMultipleMeasurementPointsStabilityTrace(string[] selectorString, double timeout, out AnalogWaveform<float>[] analogWaveforms)
        {
            analogWaveforms = new AnalogWaveform<float>[3];
            AnalogWaveform<float> amplitudeStability = null;
            AnalogWaveform<float> phaseStability = null;
            AnalogWaveform<float> totalStability = null;
            var status = Pulse.Pulse.Results.FetchMultipleMeasurementPointsStabilityTrace(SelectorStringUtility.RemoveSignalSpecifierFromSelectorString(selectorString[0]), timeout, ref amplitudeStability, ref phaseStability, ref totalStability);

            analogWaveforms[0] = amplitudeStability;
            analogWaveforms[1] = phaseStability;
            analogWaveforms[2] = totalStability;
            return status;
        }

        /// <summary>Fetches Intrapulse Stability trace data from the measurement.</summary>
        /// <param name="selectorString">The selector string.</param>
        /// <param name="timeout">Timeout in seconds.</param>
        /// <param name="analogWaveforms">Represents Intrapulse Stability data from the measurement.</param>
        /// <returns>The return code from the RFmx call.</returns>
        public int FetchIntrapulseStabilityTrace(string[] selectorString, double timeout, out AnalogWaveform<float>[] analogWaveforms)
        {
            analogWaveforms = new AnalogWaveform<float>[3];
            AnalogWaveform<float> amplitudeStability = null;
            AnalogWaveform<float> phaseStability = null;
            AnalogWaveform<float> totalStability = null;

            var status = Pulse.Pulse.Results.FetchIntrapulseStabilityTrace(SelectorStringUtility.RemoveSignalSpecifierFromSelectorString(selectorString[0]), timeout, ref amplitudeStability, ref phaseStability, ref totalStability);

            analogWaveforms[0] = amplitudeStability;
            analogWaveforms[1] = phaseStability;
            analogWaveforms[2] = totalStability;
            return status;
        }

        public int FetchBurstIntrapulseStabilityTrace(string[] selectorString, double timeout, out AnalogWaveform<float>[] analogWaveforms)
        {
            analogWaveforms = new AnalogWaveform<float>[3];
            AnalogWaveform<float> amplitudeStability = null;
            AnalogWaveform<float> phaseStability = null;
            AnalogWaveform<float> totalStability = null;

            var status = Pulse.Pulse.Results.FetchBurstIntrapulseStabilityTrace(SelectorStringUtility.RemoveSignalSpecifierFromSelectorString(selectorString[0]), timeout, ref amplitudeStability, ref phaseStability, ref totalStability);

            analogWaveforms[0] = amplitudeStability;
            analogWaveforms[1] = phaseStability;
            analogWaveforms[2] = totalStability;
            return status;
        }

        /// <summary>Creates the Pulse to Pulse Stability trace array.</summary>
        /// <param name="pulseIndex">The pulse index.</param>
        /// <param name="pulseToPulseStability">The pulse to pulse stability.</param>
        /// <returns>Pulse to pulse stability data.</returns>
        private Point[] CreatePulseToPulseStabilityTraceArray(int[] pulseIndex, double[] pulseToPulseStability)
        {
            // The output length follows the stability array, so pulseIndex must be at least as
            // long. For example, indices {3, 4} with values {0.1, 0.2} give points (3, 0.1) and
            // (4, 0.2).
            var resultData = new Point[pulseToPulseStability.Length];

            var i = 0;
            foreach (var pulseIndexValue in pulseToPulseStability)
            {
                resultData[i].X = pulseIndex[i];
                resultData[i].Y = pulseToPulseStability[i];
                i++;
            }

            return resultData;
        }

        /// <summary>Fetches Amplitude analog waveform data from the measurement.</summary>
        /// <param name="selectorString">The selector string.</param>
        /// <param name="timeout">Timeout in seconds.</param>
        /// <param name="analogWaveform">Represents Amplitude data from the measurement.</param>
        /// <returns>The return code from the RFmx call.</returns>
        public int FetchAmplitudeAnalogWaveform(string selectorString, double timeout, ref AnalogWaveform<float> analogWaveform)
        {
            var status = Pulse.Pulse.Results.FetchAmplitudeTrace(SelectorStringUtility.RemoveSignalSpecifierFromSelectorString(selectorString), timeout, ref analogWaveform);
            // The channel name is set after the fetch, so it replaces whatever name RFmx gave the
            // waveform.
            analogWaveform.ChannelName = NationalInstruments.InstrumentFramework.RFSigAn.Resources.Strings.AmplitudeTrace;
            return status;
        }

        /// <summary>Fetches Time Sidelobe trace data from the measurement.</summary>
        /// <param name="selectorString">The selector string.</param>
        /// <param name="timeout">Timeout in seconds.</param>
        /// <param name="analogWaveform">Represents Time Sidelobe data from the measurement.</param>
        /// <returns>The return code from the RFmx call.</returns>
        public int FetchTimeSidelobeTrace(string selectorString, double timeout, ref AnalogWaveform<float> analogWaveform)
        {
            return Pulse.Pulse.Results.FetchTimeSidelobeTrace(SelectorStringUtility.RemoveSignalSpecifierFromSelectorString(selectorString), timeout, ref analogWaveform);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>Gets the name of the active result by querying RFmx.</summary>
        /// <param name="instrSession">The instr session.</param>
        /// <returns>Configured Result Name.</returns>
        private string GetActiveResultName(RFmxInstrMX instrSession)
        {
            // Any failure to read the active result name gives an empty name rather than an
            // exception.
            try
            {
                var selectorString = SelectorStringUtility.BuildSignalString(ActiveSignalName);
                instrSession.GetActiveResultName(selectorString, PersonalityID, out var resultName, out _);
                return resultName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the string specifiers.
        /// </summary>
        /// <param name="selectorStringDictionary">The selector string dictionary.</param>
        /// <param name="stringAppendActions">The string append actions.</param>
        /// <returns></returns>
        private string GetStringSpecifiers(IDictionary<string, int> selectorStringDictionary, IEnumerable<SelectorStringActionBuilder.ModeSelectorStringBuilderDelegate> stringAppendActions)
        {
            // The append actions run first, against an empty string. Then the signal prefix goes
            // in front and the result specifier goes last, so the order is signal, action output,
            // result.
            var selectorString = string.Empty;
            foreach (var appendAction in stringAppendActions)
            {
                appendAction(this, selectorStringDictionary, ref selectorString);
            }

            if (selectorStringDictionary.ContainsKey(Constants.SignalSpecifier))
            {
                selectorString = SelectorStringUtility.AppendSelectorString(SelectorStringUtility.BuildSignalString(ActiveSignalName), selectorString);
            }

            if (selectorStringDictionary.ContainsKey(Constants.ResultsSpecifier))
            {
                // Snapshot results are addressed by their snapshot name and all other results by
                // their plain name.
                var resultName = CurrentResult.ResultType == ResultType.Snapshot ? CurrentResult.SnapshotResultName : CurrentResult.ResultName;
                selectorString = SelectorStringUtility.AppendSelectorString(selectorString, RFmxPulseMX.BuildResultString(resultName));
            }

            return selectorString;
        }

        #endregion Private Methods
    }
}
