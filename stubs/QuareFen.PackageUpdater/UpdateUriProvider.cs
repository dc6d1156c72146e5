// Stand-in for the maker's update service client QuareFen.PackageUpdater.Service (not available here):
// the address of a product's App Installer manifest (<base>/<appName>.appinstaller). The base address is
// the test setting UpdateServiceBaseUri when set (so that a run here points at this machine), else the
// maker's update host.
using QuareFen.Configuration;
using QuareFen.Windows.ABTests;
using System;

namespace QuareFen.PackageUpdater.Service
{
    public interface IUpdateUriProvider
    {
        Uri GetUpdateUri(string appName);
    }

    /// <summary>The update channel of the client ("AppCenter").</summary>
    public interface IUpdateChannelTypeProvider
    {
    }

    /// <summary>The version of the client that asks for updates.</summary>
    public interface IClientVersionProvider
    {
    }

    public class UpdateChannelTypeProvider : IUpdateChannelTypeProvider
    {
        public UpdateChannelTypeProvider(string channelType)
        {
            ChannelType = channelType;
        }

        public string ChannelType { get; }
    }

    public class ClientVersionProvider : IClientVersionProvider
    {
    }

    public class UpdateUriProvider : IUpdateUriProvider
    {
        public const string BaseUriKey = "UpdateServiceBaseUri";
        public const string DefaultBaseUri = "https://cfg.updates.example/update/";

        private readonly ITestConfiguration configuration;
        private readonly IUpdateChannelTypeProvider updateChannelTypeProvider;
        private readonly IClientVersionProvider clientVersionProvider;
        private readonly IPermileProvider permileProvider;

        public UpdateUriProvider(
            ITestConfiguration configuration,
            IUpdateChannelTypeProvider updateChannelTypeProvider,
            IClientVersionProvider clientVersionProvider,
            IPermileProvider permileProvider)
        {
            this.configuration = configuration;
            this.updateChannelTypeProvider = updateChannelTypeProvider;
            this.clientVersionProvider = clientVersionProvider;
            this.permileProvider = permileProvider;
        }

        public Uri GetUpdateUri(string appName)
        {
            if (string.IsNullOrEmpty(appName))
            {
                throw new ArgumentException("The app name is null or empty.", nameof(appName));
            }

            string baseAddress = configuration != null && configuration.TryReadValue<string>(BaseUriKey, out var configured) && !string.IsNullOrWhiteSpace(configured)
                ? configured.Trim()
                : DefaultBaseUri;
            if (!baseAddress.EndsWith("/", StringComparison.Ordinal))
            {
                baseAddress += "/";
            }

            return new Uri(new Uri(baseAddress, UriKind.Absolute), Uri.EscapeDataString(appName) + ".appinstaller");
        }
    }
}

namespace QuareFen.Windows.ABTests
{
    // Stand-in for the maker's A/B-test helpers (QuareFen.Windows.ABTests): the client's per-mille bucket.

    /// <summary>The per-mille bucket of the client for staged roll-outs.</summary>
    public interface IPermileProvider
    {
    }

    /// <summary>No staged roll-out bucket: every client gets the released manifest.</summary>
    public class NullPermileProvider : IPermileProvider
    {
    }
}
