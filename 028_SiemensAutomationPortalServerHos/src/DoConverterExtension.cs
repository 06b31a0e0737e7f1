/*
 * Maps a stored project record onto the contract's data object, copying data, name, version and
 * state.
 */
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Portal.Server.ServiceContract;

namespace Siemens.Automation.Portal.Server.Host
{
    internal static class DoConverterExtension
    {
        public static ProjectDataDo ToDataObject(this ProjectRecord projectRecord)
        {
            // State is converted by a cast, so its numeric value carries over unchanged.
            return new ProjectDataDo { JsonData = projectRecord.JsonData, ProjectName = projectRecord.ProjectName, State = (State)projectRecord.State, ProjectContractVersion = projectRecord.ProjectContractVersion };
        }
    }
}
