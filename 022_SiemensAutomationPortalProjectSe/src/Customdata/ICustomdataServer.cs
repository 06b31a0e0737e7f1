using System;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Portal.Project.Server.Customdata
{
    /// <summary>
    /// Custom data records of the project objects, read by object or page by page.
    /// </summary>
    internal interface ICustomdataServer
    {
        long AddCustomdata(CustomdataDo[] customdata);

        long Add(CustomdataDo customdataDo);

        void Remove(Guid guid);

        void BatchRemove(CustomdataDo[] customdata);

        CustomdataDo[] GetCustomdata(Guid guid);

        CustomdataDo[] GetCustomdata(Guid[] guids);

        CustomdataPageDo GetNext(long currentId);
    }
}
