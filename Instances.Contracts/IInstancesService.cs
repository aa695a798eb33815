/*
 * Declares the WCF contract for reporting an error and for asking for the latest release. The
 * query and the reply travel as plain public-field classes.
 */
using System;
using System.ServiceModel;

namespace Instances.Contracts
{
  [ServiceContract(Namespace = "http://services.example/Instances")]
  public interface IInstancesService
  {
    [OperationContract]
    void ReportError(ErrorInfo error);

    /// <summary>
    /// Takes product, instance and current version in one query object and returns a single
    /// ReleaseInfo.
    /// </summary>
    [OperationContract]
    ReleaseInfo GetLatestVersion(LatestVersionQuery query);
  }

  public class ReleaseInfo
  {
    public Guid ProductId;

    public int ReleaseId;

    public string VersionNumberString;

    public string VersionString;

    public string ReleaseUrl;

    public string MsiDownloadUrl;
  }

  public class LatestVersionQuery
  {
    public Guid ProductId;

    public Guid InstanceId;

    public int CurrentVersionId;
  }

}
