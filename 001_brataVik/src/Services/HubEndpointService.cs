/*
 * Chooses the base hub URL that HubClient adds in front of each request path. The environment name
 * from settings is parsed once when the service is built. Each call reads the stored country
 * preference. Development builds get a per-platform endpoint, and other builds map the country to
 * the US or Canada endpoint.
 */
using System;
using EnsureThat;
using brataVik.Constants;
using brataVik.Enum;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Xamarin.Essentials;
using Country = brataVik.Enum.Country;

namespace brataVik.Services
{
    public class HubEndpointService : IHubEndpointService
    {
        private readonly AppSettings _appSettings;
        private readonly EnvironmentType _environmentType;
        private readonly ILogger _logger;

        public HubEndpointService(
            IOptions<AppSettings> appSettings
        )
        {
            _appSettings = EnsureArg.IsNotNull(appSettings.Value, nameof(appSettings));
                
            var environmentTypeString = _appSettings.Environment;
            // Enum.Parse throws when the setting does not match an EnvironmentType name, so the
            // service cannot be constructed with a bad value.
            _environmentType = System.Enum.Parse<EnvironmentType>(environmentTypeString);
                
            _logger = LoggingHelper.Log();
        }

        public string GetHubEndpoint()
        {
            // Defaults to null when the user has no stored country, which the check below turns
            // into an exception.
            var countryCode = Preferences.Get(AppConstants.UserPreferences.Country, null);

            if (string.IsNullOrEmpty(countryCode))
            {
                var ex = new InvalidOperationException("Country code not set for login session.");
                ErrorManagementService.LogException(_logger, ex);
                throw ex;
            }

            // The country is parsed before the environment check, so an unparsable value throws
            // even in Development.
            var daldaNexCountryCode = System.Enum.Parse<Country>(countryCode);

            if (_environmentType == EnvironmentType.Development)
            {
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    return _appSettings.HubEndpointForAndroid;
                }

                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    return _appSettings.HubEndpointForIos;
                }

                throw new InvalidOperationException("Invalid Device Type.");
            }

            // Any country other than US or Can is rejected with an exception.
            switch (daldaNexCountryCode)
            {
                case Country.US:
                    return _appSettings.HubEndpointUs;
                case Country.Can:
                    return _appSettings.HubEndpointCanada;
                default:
                    throw new InvalidOperationException("Invalid Country/Region.");
            }
        }
    }
}
