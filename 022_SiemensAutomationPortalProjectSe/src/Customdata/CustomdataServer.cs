/*
 * Guards a customdata page store with one ReaderWriterLockSlim. Lookups by guid take the read
 * lock, so they may run together, while initialization, adds and removals take the write lock.
 * Each lock attempt waits at most the configured timeout and otherwise throws
 * ServerTooBusyException. Records are converted in both directions between the CustomdataDo
 * contract type and the store's CustomdataRecord. Initialize is the Ninject hook that runs after
 * construction, and Dispose releases the lock object, after which it can no longer be entered.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using log4net;
using Ninject;
using Siemens.Automation.Multiuser.Communication.Common.Timeout;
using Siemens.Automation.Multiuser.Server.Common;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Portal.Project.Server.Customdata
{
    internal sealed class CustomdataServer : ICustomdataServer, IInitializable, IDisposable
    {
        /// <summary>
        /// Message used for every ServerTooBusyException raised when a lock is not obtained within
        /// m_Timeout.
        /// </summary>
        private const string s_ServerTooBusyExceptionMessage = "This operation returned because the timeout period expired.";

        private readonly ICustomdataPageProvider m_CustomdataPageProvider;
        private readonly ReaderWriterLockSlim m_ReaderWriterLock;
        /// <summary>
        /// Milliseconds, as taken by the int overloads of TryEnterReadLock and TryEnterWriteLock;
        /// it is read once from TimeOutConfig at construction.
        /// </summary>
        private readonly int m_Timeout;

        public CustomdataServer(ICustomdataPageProvider customdataPageProvider, TimeOutConfig timeOutConfig)
        {
            m_CustomdataPageProvider = customdataPageProvider;
            m_ReaderWriterLock = new ReaderWriterLockSlim();
            m_Timeout = timeOutConfig.CustomdataServerTimeOut;
        }

        /// <summary>
        /// Filled by Ninject property injection after the constructor has run.
        /// </summary>
        [Inject]
        public ILog Log
        {
            get;
            set;
        }

        /// <summary>
        /// Runs the provider's own initialization under the write lock, so no other call through
        /// this server overlaps it.
        /// </summary>
        public void Initialize()
        {
            if (!m_ReaderWriterLock.TryEnterWriteLock(m_Timeout))
            {
                throw new ServerTooBusyException(s_ServerTooBusyExceptionMessage);
            }
            try
            {
                m_CustomdataPageProvider.Initialize();
            }
            finally
            {
                // The finally releases the lock even when the provider throws; otherwise every
                // later call would wait out its timeout and fail.
                m_ReaderWriterLock.ExitWriteLock();
            }
        }

        public long AddCustomdata(CustomdataDo[] customdata)
        {
            if (customdata == null)
            {
                throw new ArgumentNullException("customdata");
            }

            // An empty batch returns 0 without taking the lock or calling the provider.
            if (customdata.Length == 0)
            {
                return 0;
            }

            if (!m_ReaderWriterLock.TryEnterWriteLock(m_Timeout))
            {
                throw new ServerTooBusyException(s_ServerTooBusyExceptionMessage);
            }
            try
            {
                // ToArray materializes the converted records while the write lock is held, so the
                // provider receives a finished array.
                return m_CustomdataPageProvider.Add(customdata.Select(ToRecord).ToArray());
            }
            finally
            {
                m_ReaderWriterLock.ExitWriteLock();
            }
        }

        public CustomdataDo[] GetCustomdata(Guid[] guids)
        {
            if (guids == null)
            {
                throw new ArgumentNullException("guids");
            }

            // An empty guid list yields an empty array without locking.
            if (guids.Length == 0)
            {
                return new CustomdataDo[0];
            }

            // The read lock lets several lookups run at once, but they wait while a writer holds
            // the lock.
            if (!m_ReaderWriterLock.TryEnterReadLock(m_Timeout))
            {
                throw new ServerTooBusyException(s_ServerTooBusyExceptionMessage);
            }
            try
            {
                // ToArray runs the query while the read lock is still held, so the store is read
                // before the lock is released rather than later, when the caller enumerates.
                return m_CustomdataPageProvider.Get(guids).Select(ToCustomdataDo).ToArray();
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        private static CustomdataRecord ToRecord(CustomdataDo customdataDo)
        {
            return new CustomdataRecord(customdataDo.Id, customdataDo.Guid, customdataDo.Customdata);
        }

        private static CustomdataDo ToCustomdataDo(CustomdataRecord record)
        {
            return new CustomdataDo
            {
                Customdata = record.CustomData,
                Guid = record.Guid,
                Id = record.Id
            };
        }

        /// <summary>
        /// Single-guid overload; it has no argument checks because a Guid cannot be null.
        /// </summary>
        public CustomdataDo[] GetCustomdata(Guid guid)
        {
            if (!m_ReaderWriterLock.TryEnterReadLock(m_Timeout))
            {
                throw new ServerTooBusyException(s_ServerTooBusyExceptionMessage);
            }
            try
            {
                return m_CustomdataPageProvider.Get(guid).Select(ToCustomdataDo).ToArray();
            }
            finally
            {
                m_ReaderWriterLock.ExitReadLock();
            }
        }

        public void Remove(Guid guid)
        {
            if (!m_ReaderWriterLock.TryEnterWriteLock(m_Timeout))
            {
                throw new ServerTooBusyException(s_ServerTooBusyExceptionMessage);
            }

            try
            {
                m_CustomdataPageProvider.RemoveAllBy(guid);
            }
            finally
            {
                m_ReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Calls the provider without taking the lock and converts the returned page directly.
        /// </summary>
        public CustomdataPageDo GetNext(long currentId)
        {
            return From(m_CustomdataPageProvider.GetNext(currentId));
        }

        public long Add(CustomdataDo customdataDo)
        {
            if (!m_ReaderWriterLock.TryEnterWriteLock(m_Timeout))
            {
                throw new ServerTooBusyException(s_ServerTooBusyExceptionMessage);
            }
            try
            {
                return m_CustomdataPageProvider.Add(ToRecord(customdataDo));
            }
            finally
            {
                m_ReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Follows the same null and empty rules as AddCustomdata: an empty array returns without
        /// locking.
        /// </summary>
        public void BatchRemove(CustomdataDo[] customdata)
        {
            if (customdata == null)
            {
                throw new ArgumentNullException("customdata");
            }

            if (customdata.Length == 0)
            {
                return;
            }

            if (!m_ReaderWriterLock.TryEnterWriteLock(m_Timeout))
            {
                throw new ServerTooBusyException(s_ServerTooBusyExceptionMessage);
            }

            try
            {
                m_CustomdataPageProvider.BatchRemove(customdata.Select(ToRecord).ToArray());
            }
            finally
            {
                m_ReaderWriterLock.ExitWriteLock();
            }
        }

        public void Dispose()
        {
            m_ReaderWriterLock.Dispose();
        }

        /// <summary>
        /// Records is left as a deferred Select, so each record is converted only when the page's
        /// Records are enumerated.
        /// </summary>
        private static CustomdataPageDo From(CustomdataPage page)
        {
            return new CustomdataPageDo
            {
                HasMore = page.HasMore,
                LastSyncPosition = page.LastSyncPosition,
                Records = page.Records.Select(ToCustomdataDo),
                Succeeded = page.Succeeded
            };
        }
    }
}
