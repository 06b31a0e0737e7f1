/*
 * Creates and removes the two Windows performance counter categories used by the server: a
 * single-instance repository category with two counters and a multi-instance project category with
 * seven. Register recreates both, repository first, deleting any existing category of the same
 * name before creating it, and reports each step through IFeedback. Four exception types become a
 * false result; Register also logs the reason, while UnRegister stays silent, and any other
 * exception propagates. Nothing is rolled back, so the repository category stays registered when
 * creating the project category fails.
 */
using Siemens.Automation.Multiuser.Server.Common.Diagonstics;
using System;
using System.Diagnostics;

namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    internal class PerfmonInstallHelper
    {
        private readonly IFeedback m_Feedback;

        public PerfmonInstallHelper(IFeedback feedback)
        {
            m_Feedback = feedback;
        }

        /// <summary>
        /// Returns true only when both categories were created; the first handled exception ends
        /// the sequence, so a failure in the repository step skips the project step.
        /// </summary>
        public bool Register()
        {
            try
            {
                RegisterRepositoryCounters();
                RegisterProjectCounters();
            }
            catch (InvalidOperationException ioex)
            {
                Fallback(ioex);
                return false;
            }
            catch (System.ComponentModel.Win32Exception wx)
            {
                Fallback(wx);
                return false;
            }
            catch (ArgumentException aex)
            {
                Fallback(aex);
                return false;
            }
            catch (UnauthorizedAccessException uex)
            {
                Fallback(uex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Puts the exception message into the localized failure text; it does not undo anything
        /// already created.
        /// </summary>
        private void Fallback(Exception ex)
        {
            m_Feedback.Error(string.Format(Resources.Failed_to_register_performance_counters_Reason_0, ex.Message));
        }

        private void RegisterRepositoryCounters()
        {
            // An existing category is deleted rather than updated, because an existing category's
            // counter set cannot be changed; its counters and instances are lost.
            if (PerformanceCounterCategory.Exists("TIA-Portal Repository Server"))
            {
                m_Feedback.Info(Resources.Repository_performance_counter_category_already_exists_and_will_be_recreated);
                PerformanceCounterCategory.Delete("TIA-Portal Repository Server");
            }

            // Both counters are 32-bit item counts that show the last raw value written to them.
            CounterCreationDataCollection counterDataCollection = new CounterCreationDataCollection
            {
                new CounterCreationData("# of projects", "Total number of projects stored in server repository.", PerformanceCounterType.NumberOfItems32),
                new CounterCreationData("# of active projects", "Number of projects which are currently in use.", PerformanceCounterType.NumberOfItems32)
            };

            // SingleInstance means the category has no named instances, so each counter holds one
            // machine-wide value.
            PerformanceCounterCategory.Create("TIA-Portal Repository Server", "Counters related to the whole repository", PerformanceCounterCategoryType.SingleInstance, counterDataCollection);
            m_Feedback.Success(Resources.Repository_performance_counters_were_succesfully_created);
        }

        private void RegisterProjectCounters()
        {
            if (PerformanceCounterCategory.Exists("TIA-Portal Project Server"))
            {
                m_Feedback.Info(Resources.Project_performance_counter_category_already_exists_and_will_be_recreated);
                PerformanceCounterCategory.Delete("TIA-Portal Project Server");
            }

            // The 64-bit item counters hold values that can exceed the 32-bit range, such as byte
            // sizes; the two RateOfCountsPerSecond64 counters show the change between two samples
            // divided by the elapsed seconds, so an increase of 500 over 2 seconds reads as 250.
            CounterCreationDataCollection counterDataCollection = new CounterCreationDataCollection
            {
                new CounterCreationData("# of local sessions", "Total number of local sessions existing for this project.", PerformanceCounterType.NumberOfItems32),
                new CounterCreationData("Is project locked", "Value is 0 if project is not locked, 1 if project is locked.", PerformanceCounterType.NumberOfItems32),
                new CounterCreationData("Journal # of records", "Number of lock journal items in the database", PerformanceCounterType.NumberOfItems64),
                new CounterCreationData("# of bytes uploaded per second", "Number of bytes uploaded per second", PerformanceCounterType.RateOfCountsPerSecond64),
                new CounterCreationData("project size in bytes", "Size of the current project revision in bytes", PerformanceCounterType.NumberOfItems64),
                new CounterCreationData("# of bytes transferred", "Number of bytes transferred during last upload (delta)", PerformanceCounterType.NumberOfItems64),
                new CounterCreationData("# of calls per second", "Number of calls per second", PerformanceCounterType.RateOfCountsPerSecond64),
            };

            // MultiInstance lets every counter carry several named instances, each with its own
            // value.
            PerformanceCounterCategory.Create("TIA-Portal Project Server", "Counters related to the whole repository", PerformanceCounterCategoryType.MultiInstance, counterDataCollection);
            m_Feedback.Success(Resources.Project_performance_counters_were_succesfully_created);
        }

        /// <summary>
        /// Deletes the repository category and then the project category; an exception from the
        /// first delete skips the second, and any of the four handled types returns false without a
        /// message.
        /// </summary>
        public bool UnRegister()
        {
            try
            {
                UnregisterRepositoryCounters();
                UnregisterProjectCounters();
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            return true;
        }

        private void UnregisterProjectCounters()
        {
            PerformanceCounterCategory.Delete("TIA-Portal Project Server");
        }

        private void UnregisterRepositoryCounters()
        {
            PerformanceCounterCategory.Delete("TIA-Portal Repository Server");
        }
    }
}
