/*
 * Carries one reported error as public fields. Inner chains a nested error of the same shape, and
 * Count starts at 1.
 */
using System;
using System.ServiceModel;

namespace Instances.Contracts
{
  public class ErrorInfo
  {
    public Guid ProductId;

    public Guid InstanceId;

    public int VersionId;

    public DateTimeOffset TimeStamp;

    public string ErrorType;

    public string Message;

    public string ClassName;

    public string MethodName;

    public string StackTrace;

    public string ErrorHash;

    public ErrorInfo Inner;

    public int Count = 1;
  }

}
