/*
 * Builds the FeatureSet: parse and validate definitions from the environment's active definition
 * directory, then take configured states from Config.json only when the file exists and the
 * license check passes. Otherwise every feature falls back to its default.
 */
using System.Collections.Generic;
using Siemens.Automation.FileIO;

namespace Siemens.Automation.Features.Core
{
	/// <summary>
	///   Responsible for creating the <see cref="FeatureSet"/>.
	/// </summary>
	internal static class FeatureSetFactory
	{
		public static FeatureSet Create()
		{
			FeatureEnvironment environment = FeatureEnvironment.Default;

			IReadOnlyList<Feature> features = FeatureParser.Parse(FeatureDocLoader.Load(new[] { environment.DefinitionDirectory }));

			var featuresDictionary = FeatureValidator.Validate(features);

			// Stays empty, so defaults apply, when there is no config file or no license.
			IReadOnlyDictionary<string, FeatureState> configuredStates = new Dictionary<string, FeatureState>();
			IFile configFile;

			if (ConfigFileProvider.TryGet(environment.SettingsDirectory, out configFile))
			{
				using (AlmLicensePool licensePool = new AlmLicensePool())
				{
					if (LicenseChecker.Check(licensePool))
						configuredStates = ConfigSerializer.Deserialize(configFile);
				}
			}

			IReadOnlyDictionary<string, FeatureState> featureStates = FeatureStatesEvaluator.Evaluate(featuresDictionary, configuredStates);

			return new FeatureSet(featureStates);
		}
	}
}
