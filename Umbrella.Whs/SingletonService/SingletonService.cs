/*
 * Declares a WCF service contract for update checks, error-report submission and settings, along
 * with the data structs that its operations return or accept.
 */
using System;
using System.ServiceModel;
using Instances.Contracts;

namespace Umbrella.Whs.SingletonService
{
    [ServiceContract(Namespace = "http://projectumbrella.codeplex.com/SingletonService")]
    public interface ISingletonService
    {
        [OperationContract]
        void Idle();

        [OperationContract]
        DateTime GetLastUpdateCheck();

        [OperationContract]
        ReleaseInfo GetNewerVersion();

        [OperationContract]
        ReleaseInfo CheckNewerVersionNow();

        [OperationContract]
        bool IsErrorReportsSubmissionEnabled();

        [OperationContract]
        void SetErrorReportsSubmissionEnabled(bool enable);

        [OperationContract]
        ErrorReportingStatus GetErrorReportingStatus();

        [OperationContract]
        SettingsAll GetAllSettings();

        [OperationContract]
        void SetAllSettings(SettingsAll s);
    }


    public struct ErrorReportingStatus
    {
        public bool IsSubmitting;
        public float Progress;
        public int Submitted, Unsubmitted;
    }


    /// <summary>
    /// SettingsAll carries only the error-report flag, so GetAllSettings and SetAllSettings cover
    /// the same value as the two single-flag error-report operations.
    /// </summary>
    public struct SettingsAll
    {
        public bool ErrorReportsSubmissionEnabled;
    }
}
