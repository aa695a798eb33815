using System;
using System.Linq;
using Instances.Contracts;
using Instances.Standin;
using Umbrella.Whs;
using Xunit;

namespace Umbrella.Tests
{
   public class InstancesContractsTests
   {
      public InstancesContractsTests() { Standins.Init(); }

      [Fact]
      public void ClientReachesTheServiceForBothOperations()
      {
         // Release 9 belongs to another product id and must be ignored, which leaves 7 as the
         // newest for this product.
         Standins.WriteReleases(
            new ReleaseInfo { ProductId = UmbrellaVersion.ProductId, ReleaseId = 7, VersionString = "0.0.7", ReleaseUrl = "http://127.0.0.1/r7" },
            new ReleaseInfo { ProductId = UmbrellaVersion.ProductId, ReleaseId = 5, VersionString = "0.0.5" },
            new ReleaseInfo { ProductId = Guid.NewGuid(), ReleaseId = 9, VersionString = "other" });
         using (var factory = new InstancesServiceClientFactory())
         {
            ReleaseInfo ri = factory.CreateChannel().GetLatestVersion(new LatestVersionQuery { ProductId = UmbrellaVersion.ProductId, CurrentVersionId = 3 });
            Assert.Equal(7, ri.ReleaseId);
            Assert.Equal("http://127.0.0.1/r7", ri.ReleaseUrl);

            // The nested Inner error checks that the chain survives the call and the store.
            var error = new ErrorInfo { ErrorHash = "h1", Message = "boom", Inner = new ErrorInfo { Message = "inner" } };
            factory.CreateChannel().ReportError(error);
         }
         ErrorInfo stored = InstancesStandin.ReadStoredErrors(Standins.Store).Last(e => e.ErrorHash == "h1");
         Assert.Equal("boom", stored.Message);
         Assert.Equal("inner", stored.Inner.Message);
      }

      [Fact]
      public void UserIdIsTheInstanceIdWithoutDashes()
      {
         var id = new Guid("D9712F9F-1811-4112-9E86-30D3A71F840D");
         Assert.Equal("d9712f9f181141129e8630d3a71f840d", InstanceUserInfo.GetUserId(id));
         // An empty instance id is rejected rather than turned into a string of zeros.
         Assert.Throws<ArgumentException>(() => InstanceUserInfo.GetUserId(Guid.Empty));
      }
   }
}
