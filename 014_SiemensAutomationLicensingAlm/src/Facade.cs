using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Win32;

namespace Siemens.Automation.Licensing.Alm
{
	/// <summary>
	/// Facade class that only contains functions that are needed in AutomationLicenseManager.
	/// </summary>
	/// <remarks>
	/// This class should contain all ALM functions that are needed at the moment but it doesn't contain
	/// all ALM functions so far.
	/// </remarks>
	public sealed class Facade
	{
		/// <summary>
		/// Stores the object that creates and stores the AlmSession.
		/// </summary>
		private readonly AlmSessionProvider m_AlmSessionProvider;

		public Facade()
		{
			// The provider is only attached when the API DLL is found; otherwise it stays null and
			// every public method returns ALME_NOT_LOADED before reaching it.
			if (!string.IsNullOrEmpty(GetAlmPath()))
			{
				m_AlmSessionProvider = AlmSessionProvider.Instance;
			}
		}

		/// <summary>
		/// Grants one or more licenses and reserves them.
		/// </summary>
		/// <param name="culture">Language of the loccalized messages.</param>
		/// <param name="applicationId">The identifier of the caller, e.g. "WELRATOR STEP 7".</param>
		/// <param name="applicationVersion">The version of the caller, e.g. "V5.1".</param>
		/// <param name="count">How many licenses of the given key should be granted.</param>
		/// <param name="logonStation">The network name of the station where the license should
		///		be granted.</param>
		/// <param name="userSecurityId">The security identifier of the user who should reserve the
		///		license.</param>
		/// <param name="userName">The user name who should reserve the license.</param>
		/// <param name="pclist">The list of WebKeys.</param>
		/// <param name="mode">
		///		Bit coded:
		///		1 - grant only non user slot of WebKey 
		///		2 - grant only user slot of WebKey 
		///		4 - grant WebKey as floating license 
		///		8 - grant WebKey as upgrade license.
		/// </param>
		/// <param name="decodeGrantResults">Flag to be set to "true" if the individual granted licences should be decoded and further tested for validity;
		///		"false" if no such decoding should be performed and an exception should be raised instead if the granting was denied.</param>
		/// <param name="result">The execution result of the grant call.</param>
		/// <param name="licKeyDescription">The license key.</param>
		/// <returns>ApiErrorCode enum value as integer to express what the API call did.</returns>
		public int GrantLicense(CultureInfo culture, int count, string applicationId, string applicationVersion, string logonStation,
								string userSecurityId, string userName, string[] pclist, GrantModes mode,
								bool decodeGrantResults, ref byte result, out KeyDescription licKeyDescription)
		{
			// The functions of the API are not available to Linux user and the corresponding .DLL does not exists.
			// They will mostly return nothing if the function exists, so avoid calls to those.
			if (string.IsNullOrEmpty(GetAlmPath()))
			{
				// Clears the key description and sets result to DllResult.DLL_NOT_LOADED, so the
				// caller gets a defined out value with the error code.
				SetDefaultsAndReturnError(out licKeyDescription, ref result);
				return (int)ApiErrorCode.ALME_NOT_LOADED;
			}

			// Initialise to prevent errors since xml-Exceptions can result with an uninitalised copy of AlmResult
			var almResult = new AlmResult();

			try
			{
				// Both null-conditionals are needed because the provider is null when the DLL was
				// missing at construction but present now; almSession is then null and
				// ALME_NOT_INITIALIZED is returned.
				AlmSession almSession = m_AlmSessionProvider?.AlmSession ?? m_AlmSessionProvider?.GetAlmSession();     // Creates the connection to the ALM API the first time.
				if (almSession == null)
				{
					SetDefaultsAndReturnError(out licKeyDescription, ref result);
					return (int)ApiErrorCode.ALME_NOT_INITIALIZED;
				}

				// The mode bits are passed on unchanged as the FLAGS parameter.
				GrantModes grantMode = mode;
				AlmGrantParameters grantParameters = CreateAlmGrantParameters(culture, count, applicationId, applicationVersion, logonStation,
					userSecurityId, userName, pclist, grantMode, decodeGrantResults);
				almResult = almSession.GrantLicense(grantParameters);
				// Only the first granted key is returned; when the list is empty,
				// licKeyDescription is null.
				licKeyDescription = grantParameters.LicenseKeyDescriptions.FirstOrDefault();
				// Sets the byte from the execution code and, on failure, combines it with the
				// error severity bit (see GetResultByte).
				result = GetResultByte(almResult);

				return (int)almResult.ApiErrorCode;
			}
			// Catches XmlExceptions.
			catch (XmlException xmlException)
			{
				// The thread id and ".txt" are appended, so each thread writes its own trace file.
				const string ERROR_FILE_NAME = "ALMTrace_xml_error_";
				// almResult holds its default or its last assigned value here, which is why it is
				// initialised before the try.
				LogExceptionDetails(xmlException, almResult, ERROR_FILE_NAME);
				SetDefaultsAndReturnError(out licKeyDescription, ref result);
				return (int)ApiErrorCode.ALME_XML;
			}
			// Catches any other exceptions that can come from the DLL.
			catch (Exception exc)
			{
				// The same trace prefix is used for every other exception type, not just null
				// references.
				const string ERROR_FILE_NAME = "ALMTrace_nullref_error_";
				LogExceptionDetails(exc, almResult, ERROR_FILE_NAME);
				SetDefaultsAndReturnError(out licKeyDescription, ref result);
				return (int)ApiErrorCode.ALME_SYSERROR;
			}
		}

		/// <summary>
		/// Frees one or more licences
		/// </summary>
		/// <param name="culture">Language of the loccalized messages.</param>
		/// <param name="count">How many licenses of the given key should be freed.</param>
		/// <param name="applicationId">The identifier of the caller, e.g. "WELRATOR STEP 7".</param>
		/// <param name="applicationVersion">The version of the caller, e.g. "V5.1".</param>
		/// <param name="result">Returns the execution result of the API function call.</param>
		/// <returns>Returns the result code of the ApiErrorCode.</returns>
		public int FreeLicense(CultureInfo culture, int count, string applicationId, string applicationVersion, ref byte result)
		{
			// The functions of the API are not available to Linux user and the corresponding .DLL does not exists.
			// They will mostly return nothing if the function exists, so avoid calls to those.
			if (string.IsNullOrEmpty(GetAlmPath()))
			{
				result = (byte)ExecutionErrorCode.Error;
				return (int)ApiErrorCode.ALME_NOT_LOADED;
			}

			// Unlike GrantLicense, a null culture throws here instead of returning an error code,
			// and FreeLicense has no try/catch, so exceptions from the session reach the caller.
			if (culture == null)
			{
				throw new ArgumentNullException(nameof(culture));
			}

			AlmSession almSession = m_AlmSessionProvider?.AlmSession ?? m_AlmSessionProvider?.GetAlmSession();     // Creates the connection to the ALM API the first time.
			if (almSession == null)
			{
				result = (byte) ExecutionErrorCode.Error;
				return (int) ApiErrorCode.ALME_NOT_INITIALIZED;
			}
			
			AlmFreeParameters freeParameters = CreateAlmFreeParameters(culture, count, applicationId, applicationVersion);
			AlmResult almResult = almSession.FreeLicense(freeParameters);

			// On an API error, result keeps the value the caller passed in; it is only set when
			// the API call succeeded.
			if (almResult.ApiErrorCode != ApiErrorCode.ALME_OK)
			{
				return (int)almResult.ApiErrorCode;
			}

			result = (byte)almResult.ExecutionErrorCode;

			return (int)almResult.ApiErrorCode;
		}

		/// <summary>
		/// Calls the ALM API and searches for a license matching the search criteria. 
		/// Only in this way it is possible to search for as well denied as available
		/// license keys (other than with SearchLicense).
		/// </summary>
		/// <param name="culture">Language of the localised messages.</param>
		/// <param name="searchString">The license key or license key pattern to be found.</param>
		/// <param name="station">The network name of the station where the license should
		///		be searched.</param>
		/// <param name="searchUser">The user who should search the license.</param>
		/// <param name="searchProduct">The product to be searched for according to the cis identification.</param>
		/// <param name="baseType">May be one of the KeyBaseType values. Narrows down the search if set.</param>
		/// <param name="subType">May be one of the KeySubType Values.</param>
		/// <param name="searchState">May be one of the KeySearchState values. Narrows down the search if set.</param>
		/// <param name="licKeys">List of searched license keys.</param>
		/// <returns>ApiErrorCode enum value as integer to express what the API call did.</returns>
		public int SearchLicense(CultureInfo culture, string searchString, string station, string searchUser, string searchProduct, 
			KeyBaseType baseType, KeySubType subType, KeySearchState searchState, out IList<KeyDescription> licKeys)
		{
			// The functions of the API are not available to Linux user and the corresponding .DLL does not exists.
			// They will mostly return nothing if the function exists, so avoid calls to those.
			if (string.IsNullOrEmpty(GetAlmPath()))
			{
				licKeys = null;
				return (int)ApiErrorCode.ALME_NOT_LOADED;
			}

			// Creates the connection to the ALM API the first time.
			AlmSession almSession = m_AlmSessionProvider?.AlmSession ?? m_AlmSessionProvider?.GetAlmSession();     
			if (almSession == null)
			{
				licKeys = null;
				return (int)ApiErrorCode.ALME_NOT_INITIALIZED;
			}

			// Base type and subtype are OR-ed into one SearchType, so their enum values are
			// assumed not to share bits.
			var searchType = (SearchType)((int)baseType | (int)subType);
			KeySearchState searchStates = searchState;	
			AlmSearchParameters searchParameters = CreateAlmSearchParameters(station, searchString, searchProduct, searchType, searchStates);
			// The exact search fills searchParameters.LicenseKeyDescriptions; that list is the one
			// handed back below.
			AlmResult almResult = almSession.SearchLicensesExact(searchParameters);

			// Filters out API errors because the API call functions properly eventhough an API error could
			// appear. The API error is also covered by the calling part.
			if (almResult.ApiErrorCode != ApiErrorCode.ALME_OK)
			{
				licKeys = null;
				return (int)almResult.ApiErrorCode;
			}

			// Stores assigned LicenseKeyDescriptions to the out variable.
			licKeys = searchParameters.LicenseKeyDescriptions;

			return (int)almResult.ApiErrorCode;
		}
		
		/// <summary>
		/// Gets the MasterLicenseKey from the given properties.
		/// </summary>
		/// <param name="pattern">The MasterLicenseKey pattern</param>
		/// <param name="resultString">The master license information found for the pattern.</param>
		/// <returns>ApiErrorCode enum value as integer to express what the API call did.</returns>
		public int GetMlkStringByProperty(string pattern, out string resultString)
		{
			// The functions of the API are not available to Linux user and the corresponding .DLL does not exists.
			// They will mostly return nothing if the function exists, so avoid calls to those.
			if (string.IsNullOrEmpty(GetAlmPath()))
			{
				// A missing DLL yields an empty string, but a missing session yields null, so
				// callers must handle both.
				resultString = string.Empty;
				return (int)ApiErrorCode.ALME_NOT_LOADED;
			}

			AlmSession almSession = m_AlmSessionProvider?.AlmSession ?? m_AlmSessionProvider?.GetAlmSession();     // Creates the connection to the ALM API the first time.
			if (almSession == null)
			{
				resultString = null;
				return (int)ApiErrorCode.ALME_NOT_INITIALIZED;
			}

			// One null station entry passes the non-null check in AlmSearchParameters while naming
			// no station.
			string[] station = {null};
			var searchParameters = new AlmSearchParameters(station);
			searchParameters.OptionalParameters.Add(SearchParameterNames.licensekey, pattern);
			searchParameters.OptionalParameters.Add(SearchParameterNames.type, SearchType.Enterprise);

			AlmResult almResult = almSession.GetSingleMasterLicenseInformation(searchParameters, out resultString);

			// Both the API code and the execution code must be Ok; when only the execution code
			// fails, the method still returns ALME_OK, with an empty string.
			if (!almResult.ApiErrorCode.Equals(ApiErrorCode.ALME_OK) || !almResult.ExecutionErrorCode.Equals(ExecutionErrorCode.Ok))
			{
				resultString = string.Empty;
				return (int)almResult.ApiErrorCode;
			}

			return (int)almResult.ApiErrorCode;
		}

		#region Private Methods

		/// <summary>
		/// Creates AlmGrantParameters with the given parameters.
		/// </summary>
		private AlmGrantParameters CreateAlmGrantParameters(CultureInfo culture, int count, string applicationId, string applicationVersion,
			string logonStation, string userSecurityId, string userName, string[] pclist, GrantModes grantMode, bool decodeGrantResults = true)
		{
			// Create grant parameters.
			return new AlmGrantParameters(culture, applicationId, applicationVersion, decodeGrantResults)
			{
				OptionalParameters =
				{
					{ GrantParameterNames.COUNT, count },
					{ GrantParameterNames.LOGON_STATION, logonStation },
					{ GrantParameterNames.USER_SID, userSecurityId },
					{ GrantParameterNames.USER_NAME, userName },
					{ GrantParameterNames.pclist, pclist },
					{ GrantParameterNames.FLAGS, grantMode }
				},
			};
		}

		/// <summary>
		/// Sets out parameters to defaults and returns a productlicenses.result value.
		/// </summary>
		/// <param name="licKeyDescription">License key description to return null.</param>
		/// <param name="result">Result to set to the error value.</param>
		private void SetDefaultsAndReturnError(out KeyDescription licKeyDescription, ref byte result)
		{
			licKeyDescription = null;
			// The same DLL_NOT_LOADED byte is also used for the not-initialised, XML and general
			// failures in GrantLicense.
			result = (byte)DllResult.DLL_NOT_LOADED;
		}

		/// <summary>
		/// Gets the result value in the PRODUCTLICENSES.RESULT column
		/// </summary>
		/// <param name="almResult">Structure of the ALM API that stores all execution results.</param>
		/// <returns>result value for the PRODUCTLICENSES.RESULT column</returns>
		private byte GetResultByte(AlmResult almResult)
		{
			// ExecutionErrorSeverityCode is 0 when the function call is successful.
			// Simply return the execution error code in this case.
			if (almResult.ExecutionErrorCode == ExecutionErrorCode.Ok ||
				almResult.ExecutionErrorSeverityCode == (int)ExecutionErrorSeverityCode.Ok)
			{
				return (byte)almResult.ExecutionErrorCode;
			}

			// In other case the severity of the error code is combined with the execution error code.
			return (byte)((byte)almResult.ExecutionErrorCode | (int)ExtendedErrorSeverity.Error);
		}

		/// <summary>
		/// Provides own exception logging. Can be deleted if the Exception logging of the 
		/// APIHelperClasses is used.
		/// </summary>
		/// <param name="exc">Exception.</param>
		/// <param name="almResult">Structure of the ALM API that stores all execution results.</param>
		/// <param name="fileName">File name where the text should be written to.</param>
		private void LogExceptionDetails(Exception exc, AlmResult almResult, string fileName)
		{
			string commonAppdata = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

			// Returns the logging file of the current thread.
			uint m_ThreadId = (uint) Environment.CurrentManagedThreadId;
			
			// Opened in append mode; the path is not created here, so a missing logging folder
			// makes this throw from inside the catch handler.
			using (var sw = new StreamWriter(Path.Combine(commonAppdata, "Siemens", "Automation", "Automation License Manager", "logging", fileName + m_ThreadId + ".txt"), true))
			{
				sw.AutoFlush = true;

				sw.WriteLine(exc.Message);
				sw.WriteLine("result = " + almResult.ExecutionErrorSeverityCode);
				sw.WriteLine("API Error Code = " + almResult.ApiErrorCode);
				sw.WriteLine("Execution Error Code = " + almResult.ExecutionErrorCode);
				sw.WriteLine("ExecutionErrorText = " + almResult.ExecutionErrorText);
				sw.WriteLine("------------------------------------");
			}
		}

		/// <summary>
		/// Creates AlmFreeParameters with the given parameters.
		/// </summary>
		/// <param name="culture">Language of the loccalized messages.</param>
		/// <param name="count">How many licenses of the given key should be freed.</param>
		/// <param name="applicationId">The identifier of the caller, e.g. "WELRATOR STEP 7".</param>
		/// <param name="applicationVersion">The version of the caller, e.g. "V5.1".</param>
		/// <returns>AlmFreeParameters with the given input parameters.</returns>
		private AlmFreeParameters CreateAlmFreeParameters(CultureInfo culture, int count, string applicationId, string applicationVersion)
		{
			// Create free parameters.
			return new AlmFreeParameters(culture, applicationId, applicationVersion)
			{
				OptionalParameters =
				{
					{ FreeParameterNames.COUNT, count.ToString() }
				}
			};
		}

		/// <summary>
		/// Creates AlmSearchParameters with the given parameters.
		/// </summary>
		/// <param name="station">The network name of the station where the license should be searched.</param>
		/// <param name="searchString">The license key to search for. May contain metacharacters, implying search a
		///		pattern instead of single license key.</param>
		/// <param name="searchProduct">The name of the product to search for. Not applicable if the search string
		///		is a license key, only if a pattern is given. May contain metacharacters.</param>
		/// <param name="searchType">May be one of the SearchType constants.</param>
		/// <param name="searchState">May be one of the SearchState constants.</param>
		/// <returns>AlmSearchParameters with the given input parameters.</returns>
		private AlmSearchParameters CreateAlmSearchParameters(string station, string searchString, string searchProduct,
			SearchType searchType, KeySearchState searchState)
		{
			// A single station is wrapped in an array because AlmSearchParameters accepts a list
			// of stations.
			string[] stations = { station };

			// Create search parameters.
			return new AlmSearchParameters(stations)
			{
				OptionalParameters =
				{
					{ SearchParameterNames.licensekey, searchString },
					{ SearchParameterNames.product, searchProduct },
					{ SearchParameterNames.type, searchType },
					{ SearchParameterNames.state, searchState }
				},
			};
		}
		
		/// <summary>
		/// Gets ALM.dll path
		/// </summary>
		/// <returns>ALM.dll path</returns>
		private string GetAlmPath()
		{
			// The DLL name depends on process bitness, so a 32-bit and a 64-bit host look for
			// different files.
			var dllName = Environment.Is64BitProcess ? "almapicli64x.dll" : "almapiclix.dll";

			// Reads HKLM with the process's own registry view; the key handle is not disposed.
			RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\SIEMENS\\AUTSW\\Global");
			if (key != null)
			{
				var value = key.GetValue("SharedPath") as string;
				if (value != null)
				{
					var path = Path.Combine(value, "SWS", dllName);
					
					// Checks if the API DLL even exists, must be handled as an empty string
					if (!File.Exists(path)) return string.Empty;
					
					return path;
				}
			}
			return string.Empty;
		}
		
		#endregion
	}
}
