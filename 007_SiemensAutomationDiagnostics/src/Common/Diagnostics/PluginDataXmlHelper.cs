/*
 * Builds a per-version data folder path: common application data, then
 * Siemens\Automation\Diagnostics, then the version of the assembly that calls this method.
 */
using System;
using System.IO;
using System.Reflection;

namespace Siemens.Automation.Diagnostics.Common.Diagnostics
{
	public static class PluginDataXmlHelper
	{
		public static string GetDefaultPluginDataTempFolder()
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), 
           		@"Siemens\Automation\Diagnostics", 
           		Assembly.GetCallingAssembly().GetName().Version.ToString());
		}
	}
}
