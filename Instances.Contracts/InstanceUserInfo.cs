/*
 * Turns an instance GUID into a user id string and rejects the empty GUID.
 */
using System;

namespace Instances.Contracts
{
  public class InstanceUserInfo
  {
    public Guid InstanceId;

    public static string GetUserId(Guid instanceId)
    {
      if (instanceId == Guid.Empty)
        throw new ArgumentException("GUID is invalid/empty", "instanceId");
      // Format "N" gives 32 hex digits with no hyphens or braces.
      return instanceId.ToString("N").ToLower();
    }
  }
}
