/*
 * Builds and opens one WCF channel factory for the instances service from the configured endpoint,
 * then hands out channels from it. The constructor picks transport security from the URI scheme,
 * sets size limits, timeouts and streamed MTOM, and then opens the factory, so a bad address or a
 * failed open throws from the constructor.
 */
using System;
using System.ServiceModel;
using log4net;

namespace Instances.Contracts
{
  public sealed class InstancesServiceClientFactory : IDisposable
  {
    private readonly ILog _log = LogManager.GetLogger(typeof(InstancesServiceClientFactory));
    private ChannelFactory<IInstancesService> _factory;

    public InstancesServiceClientFactory()
    {
      var addr = new Uri(Properties.Settings.Default.InstancesServiceEndpoint);
      // Only an "https" scheme turns on transport security; an "http" address is used without it.
      var useTransportSecurity = addr.Scheme == "https";
      var binding = new BasicHttpBinding();
      // Replies larger than 1 MiB (1048576 bytes) are rejected, and the buffer pool is capped at 8
      // MiB (8388608 bytes).
      binding.MaxReceivedMessageSize = 1048576;
      binding.MaxBufferPoolSize = 8388608;
      // Opening and closing give up after 10 seconds, while sending and receiving each allow 10
      // minutes.
      binding.OpenTimeout = new TimeSpan(0, 0, 10);
      binding.CloseTimeout = new TimeSpan(0, 0, 10);
      binding.ReceiveTimeout = new TimeSpan(0, 10, 0);
      binding.SendTimeout = new TimeSpan(0, 10, 0);
      binding.MessageEncoding = WSMessageEncoding.Mtom;
      binding.TransferMode = TransferMode.Streamed;
      if (useTransportSecurity) {
        binding.Security.Mode = BasicHttpSecurityMode.Transport;
        binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
      }

      _factory = new ChannelFactory<IInstancesService>(binding, new EndpointAddress(addr));
      _factory.Faulted += factory_Faulted;
      _factory.Open();
    }

    public IInstancesService CreateChannel()
    {
      return _factory.CreateChannel();
    }

    private void factory_Faulted(object sender, EventArgs e)
    {
      _log.Warn("WCF client faulted");
    }

    public Uri Endpoint
    {
      get { return _factory.Endpoint.Address.Uri; }
    }

    public CommunicationState State
    {
      get { return _factory.State; }
    }

    /// <summary>
    /// Close throws when the factory is faulted, so a faulted one is aborted; the Faulted handler
    /// only logs.
    /// </summary>
    public void Dispose()
    {
      if (_factory != null) {
        if (_factory.State == CommunicationState.Faulted) _factory.Abort(); else _factory.Close();
      }
    }

  }

}
