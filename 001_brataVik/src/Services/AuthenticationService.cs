/*
 * Signs a user in through the hub API and, on success, brings the local session in line with the
 * returned account. It records the login time and wipes the local database and PIN when the
 * account differs from the one last stored. It then clears app data, writes the user id, token and
 * email to secure storage, and adds or updates the matching contact. The other members read that
 * stored id and username back to answer who is logged in, and pass password reset requests on to
 * the hub.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using EnsureThat;
using brataVik.Constants;
using Essential.Interfaces;
using brataVik.DTO.Hub.Response;
using brataVik.Enum;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Xamarin.Essentials;
using Xamarin.Forms;
using Contact = brataVik.Models.Contact;

namespace brataVik.Services;

public class AuthenticationService : IAuthenticationService
{
    private readonly IPinService _pinService;
    private readonly IDataDeleter _dataDeleter;
    private readonly IContactService _contactService;
    private readonly IHubApiService _hubApiService;
    private readonly ISecureStorageService _secureStorageService;
    private readonly IDateTimeService _dateTimeService;
    private readonly ILogger _logger;

    public AuthenticationService(IContactService contactService,
            IHubApiService hubApiService,
            ISecureStorageService secureStorageService,
            IDateTimeService dateTimeService,
            IDataDeleter dataDeleter,
            IPinService pinService)
    {
        _contactService = EnsureArg.IsNotNull(contactService);
        _hubApiService = EnsureArg.IsNotNull(hubApiService);
        _secureStorageService = EnsureArg.IsNotNull(secureStorageService);
        _dateTimeService = EnsureArg.IsNotNull(dateTimeService);
        _dataDeleter = EnsureArg.IsNotNull(dataDeleter, nameof(dataDeleter));
        _pinService = EnsureArg.IsNotNull(pinService, nameof(pinService));
        _logger = LoggingHelper.Log();
    }

    #region IAuthenticationService Members

    public async Task<ApiResponseData<AuthenticationResponseData>> Authenticate(string username, string password, Country country)
    {
        EnsureArg.IsNotNullOrEmpty(username, nameof(username));
        EnsureArg.IsNotNullOrEmpty(password, nameof(password));
        Ensure.That(country, nameof(country)).IsNotDefault();

        _logger.LogInformation(LoggingConstants.FunctionEntry, nameof(Authenticate));
        // Saved before the hub call, so the chosen country stays stored even when authentication
        // fails.
        Preferences.Set(AppConstants.UserPreferences.Country, country.ToString());

        var authenticationResult = await _hubApiService.AuthenticateUser(username, password);

        // A null or failed result skips every local change and is handed back to the caller
        // unchanged.
        if (authenticationResult is { Success: true })
        {
            var authenticationResponseData = authenticationResult.Data;
            if (authenticationResponseData != null)
            {
                var previousUserIdStr = await _secureStorageService.Get(AppConstants.SecureStorage.UserId);
                // When nothing is stored or the value isn't a GUID, previousUserId stays
                // Guid.Empty, so any real returned id counts as a new user below.
                Guid.TryParse(previousUserIdStr, out var previousUserId);

                // The login time is the local time as a string, saved to the application
                // properties straight away so it survives a restart.
                Xamarin.Forms.Application.Current.Properties[AppConstants.ApplicationProperties.LoginTime] = _dateTimeService.GetLocalNow().ToString();
                await Xamarin.Forms.Application.Current.SavePropertiesAsync();

                // Reset the preferences (remove stored data) if the user is new
                if (previousUserId != authenticationResponseData.UserId)
                {
                    await _dataDeleter.DeleteLocalDatabaseAsync();

                    // Clear the PIN (this only works for logging in back into the same account, no PIN should be available for a new account)
                    _pinService.DeletePin();
                }

                // Early delete away data, which is needed for signing into a new account
                _dataDeleter.DeleteAppData();

                // All calls should be synchronized otherwise there may be dependence issues
                await UpdateUserAndSessionData(authenticationResponseData);
            }
        }

        return authenticationResult;
    }

    public async Task<Contact> GetLoggedInUser()
    {
        _logger.LogInformation(LoggingConstants.FunctionEntry, nameof(GetLoggedInUser));
        var userId = await GetLoggedInUserId();
        // When no contact is stored for the id, including Guid.Empty when nobody is logged in, a
        // placeholder with "?" names and the stored username is returned instead of null.
        var contact = await _contactService.GetAsync(userId) ?? new Contact
        {
            Id = userId,
            FirstName = "?",
            LastName = "?",
            UserName = await GetLoggedInUsername()
        };

        return contact;
    }

    public async Task<bool> IsLoggedInUser(Guid userId)
    {
        // With no stored id this compares against Guid.Empty, so it is true only when the caller
        // passes Guid.Empty.
        return await GetLoggedInUserId() == userId;
    }

    public async Task<Guid> GetLoggedInUserId()
    {
        var storedUserId = await _secureStorageService.Get(AppConstants.SecureStorage.UserId);
        // Missing or empty storage maps to Guid.Empty, while a non-empty value that isn't a GUID
        // makes Guid.Parse throw, unlike the TryParse used in Authenticate.
        return !string.IsNullOrEmpty(storedUserId) ? Guid.Parse(storedUserId) : Guid.Empty;
    }

    private async Task<string> GetLoggedInUsername()
    {
        return await _secureStorageService.Get(AppConstants.SecureStorage.Username);
    }

    public async Task<ApiResponseData<EmptyData>> RequestPasswordReset(string username, Country country)
    {
        EnsureArg.IsNotNullOrEmpty(username, nameof(username));
        Ensure.That(country, nameof(country)).IsNotDefault();

        _logger.LogInformation(LoggingConstants.FunctionEntry, nameof(RequestPasswordReset));
        Preferences.Set(AppConstants.UserPreferences.Country, country.ToString());

        return await _hubApiService.RequestPasswordReset(username);
    }

    public async Task<ApiResponseData<EmptyData>> ResetPassword(string username, string verificationCode, string password, string verifyPassword)
    {
        // No argument checks here: all four values go to the hub as given, and the hub response is
        // returned unchanged.
        _logger.LogInformation(LoggingConstants.FunctionEntry, nameof(ResetPassword));

        return await _hubApiService.ResetPasswordNewPassword(username, verificationCode, password, verifyPassword);
    }

    private async Task UpdateUserAndSessionData(AuthenticationResponseData authenticationResult)
    {
        EnsureArg.IsNotNull(authenticationResult, nameof(authenticationResult));

        // The three secure storage writes run concurrently, and all must finish before the contact
        // is touched; the email address is stored as the username that GetLoggedInUsername reads
        // back.
        await Task.WhenAll(new List<Task>
        {
            _secureStorageService.Set(AppConstants.SecureStorage.UserId, authenticationResult.UserId.ToString()),
            _secureStorageService.Set(AppConstants.SecureStorage.UserToken, authenticationResult.TokenValue),
            _secureStorageService.Set(AppConstants.SecureStorage.Username, authenticationResult.EmailAddress)
        });

        var contact = await _contactService.GetAsync(authenticationResult.UserId);
        var existing = contact != null;

        // An existing contact keeps its other fields and only has its names and username
        // overwritten from the response, while a missing one is created with just the id and these
        // three values.
        contact ??= new Contact { Id = authenticationResult.UserId };
        contact.FirstName = authenticationResult.FirstName;
        contact.LastName = authenticationResult.LastName;
        contact.UserName = authenticationResult.EmailAddress;
        if (existing)
        {
            await _contactService.UpdateAsync(contact);
        }
        else
        {
            await _contactService.AddAsync(contact);
        }
    }

    #endregion
}
