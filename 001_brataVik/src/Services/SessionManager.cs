using System;
using System.Threading;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Constants;
using brataVik.Enum;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Xamarin.Forms;

namespace brataVik.Services
{
    /// <summary>
    /// Tracks the user's session: logged in, locked behind the PIN, or logged out. It watches for
    /// inactivity with the delays of the configurable settings (minutes) and starts automatic
    /// logouts through the "AutoLogout" message, which the shown page turns into a PIN prompt or a
    /// return to the login page. The state is kept in the application properties so a restarted
    /// app knows whether the PIN may reopen the session.
    /// </summary>
    public class SessionManager
    {
        private static readonly TimeSpan InactivityCheckInterval = TimeSpan.FromSeconds(1);

        private readonly IPinService _pinService;
        private readonly ISecureStorageService _secureStorageService;
        private readonly IConfigurableAppSettingsService _configurableAppSettingsService;
        private readonly ILogger _logger;

        // Delays read when the session started; changed delays apply from the next login.
        private ConfigurableAppSettings _sessionSettings;
        private DateTime _lastUserActivity;
        // Bumped to stop the running inactivity timer: a timer stops once its number is stale.
        private int _timerGeneration;
        private int _isCheckingInactivity;

        public SessionManager(IPinService pinService,
            ISecureStorageService secureStorageService,
            IConfigurableAppSettingsService configurableAppSettingsService)
        {
            _pinService = EnsureArg.IsNotNull(pinService, nameof(pinService));
            _secureStorageService = EnsureArg.IsNotNull(secureStorageService, nameof(secureStorageService));
            _configurableAppSettingsService = EnsureArg.IsNotNull(configurableAppSettingsService, nameof(configurableAppSettingsService));
            _logger = LoggingHelper.Log();

            // A new process never continues a live session: a session left logged in (or locked)
            // can only be reopened with the PIN, and only until the PIN auto-logout delay passes.
            var properties = Application.Current.Properties;
            if (properties.TryGetValue(AppConstants.ApplicationProperties.UserSessionState, out var storedState) &&
                storedState is int storedStateValue && storedStateValue != (int)UserSessionStateType.LoggedOut)
            {
                CurrentSessionStateType = UserSessionStateType.LoggedOutPinValid;
                _lastUserActivity = GetLastKnownAppActivityTime();
                StartInactivityTimer();
            }
            else
            {
                CurrentSessionStateType = UserSessionStateType.LoggedOut;
            }
        }

        public UserSessionStateType CurrentSessionStateType { get; private set; }

        private ConfigurableAppSettings SessionSettings => _sessionSettings ?? _configurableAppSettingsService.Get();

        /// <summary>
        /// True when a PIN is set, the user token is kept, the session was not ended or forced out,
        /// and the last activity is within the PIN auto-logout delay.
        /// </summary>
        public async Task<bool> IsPinLoginValidAsync()
        {
            var isValid = CurrentSessionStateType != UserSessionStateType.LoggedOut &&
                          DateTime.Now - GetLastKnownAppActivityTime() < TimeSpan.FromMinutes(SessionSettings.PinAutoLogoutDelay) &&
                          await _pinService.IsPinEnabled() &&
                          !string.IsNullOrEmpty(await _secureStorageService.Get(AppConstants.SecureStorage.UserToken));

            // A locked session the PIN can no longer reopen is over.
            if (!isValid && CurrentSessionStateType == UserSessionStateType.LoggedOutPinValid)
            {
                StopInactivityTimer();
                SetSessionState(UserSessionStateType.LoggedOut);
            }

            return isValid;
        }

        /// <summary>
        /// Applies the inactivity delays to the time since the last successful hub call or touch;
        /// true when that started an automatic logout (or a PIN prompt).
        /// </summary>
        public async Task<bool> LogoutForApiInactivityAsync()
        {
            return await ApplyInactivityAsync(DateTime.Now - GetLastKnownAppActivityTime());
        }

        /// <summary>
        /// True unless the user is logged in: logged out, or locked behind the PIN.
        /// </summary>
        public bool IsLoggedOut()
        {
            return CurrentSessionStateType != UserSessionStateType.LoggedIn;
        }

        /// <summary>
        /// Clears what an earlier session left, before a new login.
        /// </summary>
        public void InitiateLogin()
        {
            _secureStorageService.Remove(AppConstants.SecureStorage.PinFailedAttempts);
            StopInactivityTimer();
            _sessionSettings = null;
            SetSessionState(UserSessionStateType.LoggedOut);
        }

        /// <summary>
        /// Starts (or, after the PIN, restarts) the session with the delays set now.
        /// </summary>
        public async Task StartTrackSession()
        {
            _sessionSettings = _configurableAppSettingsService.Get();
            _lastUserActivity = DateTime.Now;
            Application.Current.Properties[AppConstants.ApplicationProperties.LastKnownAppActivityTime] = _lastUserActivity;
            SetSessionState(UserSessionStateType.LoggedIn);
            await Application.Current.SavePropertiesAsync();

            StartInactivityTimer();
        }

        public void EndTrackSession()
        {
            StopInactivityTimer();
            _sessionSettings = null;
            SetSessionState(UserSessionStateType.LoggedOut);
        }

        /// <summary>
        /// Pushes back the inactivity timeout; only a logged-in session is extended, so touches on
        /// the PIN or login page do not keep a session alive.
        /// </summary>
        public void ExtendSession()
        {
            if (CurrentSessionStateType != UserSessionStateType.LoggedIn)
            {
                return;
            }

            _lastUserActivity = DateTime.Now;
            Application.Current.Properties[AppConstants.ApplicationProperties.LastKnownAppActivityTime] = _lastUserActivity;
        }

        /// <summary>
        /// Starts a forced logout: every type (hub refusal, version, access, token, too many wrong
        /// PINs, cancelled PIN entry) ends the PIN session first, so the logout goes to the login
        /// page rather than back to the PIN prompt.
        /// </summary>
        public void ExecuteAutoLogout(AutoLogoutType autoLogoutType, string error)
        {
            _logger.LogInformation($"Automatic logout: {autoLogoutType}");

            StopInactivityTimer();
            SetSessionState(UserSessionStateType.LoggedOut);
            SendAutoLogout(error);
        }

        private async Task<bool> ApplyInactivityAsync(TimeSpan inactiveFor)
        {
            var settings = SessionSettings;
            switch (CurrentSessionStateType)
            {
                case UserSessionStateType.LoggedIn:
                    if (inactiveFor < TimeSpan.FromMinutes(Math.Min(settings.AutoLogoutDelay, settings.PinTriggerDelay)))
                    {
                        return false;
                    }

                    if (await _pinService.IsPinEnabled())
                    {
                        // With a PIN the session is locked: the page shows the PIN prompt.
                        if (inactiveFor >= TimeSpan.FromMinutes(settings.PinTriggerDelay))
                        {
                            SetSessionState(UserSessionStateType.LoggedOutPinValid);
                            SendAutoLogout(null);
                            return true;
                        }
                    }
                    else if (inactiveFor >= TimeSpan.FromMinutes(settings.AutoLogoutDelay))
                    {
                        StopInactivityTimer();
                        SetSessionState(UserSessionStateType.LoggedOut);
                        SendAutoLogout(null);
                        return true;
                    }

                    return false;

                case UserSessionStateType.LoggedOutPinValid:
                    // Once the PIN auto-logout delay has passed, the PIN cannot reopen the session.
                    if (inactiveFor >= TimeSpan.FromMinutes(settings.PinAutoLogoutDelay))
                    {
                        StopInactivityTimer();
                        SetSessionState(UserSessionStateType.LoggedOut);
                        SendAutoLogout(null);
                        return true;
                    }

                    return false;

                default:
                    return false;
            }
        }

        private void StartInactivityTimer()
        {
            var generation = Interlocked.Increment(ref _timerGeneration);
            Device.StartTimer(InactivityCheckInterval, () =>
            {
                if (generation != Volatile.Read(ref _timerGeneration))
                {
                    return false;
                }

                CheckInactivity();

                return generation == Volatile.Read(ref _timerGeneration);
            });
        }

        private void StopInactivityTimer()
        {
            Interlocked.Increment(ref _timerGeneration);
        }

        private async void CheckInactivity()
        {
            // A check still awaiting the PIN lookup is not started twice.
            if (Interlocked.Exchange(ref _isCheckingInactivity, 1) == 1)
            {
                return;
            }

            try
            {
                await ApplyInactivityAsync(DateTime.Now - _lastUserActivity);
            }
            catch (Exception ex)
            {
                ErrorManagementService.LogException(_logger, ex, LogLevel.Error);
            }
            finally
            {
                Interlocked.Exchange(ref _isCheckingInactivity, 0);
            }
        }

        private void SetSessionState(UserSessionStateType sessionState)
        {
            CurrentSessionStateType = sessionState;
            Application.Current.Properties[AppConstants.ApplicationProperties.UserSessionState] = (int)sessionState;
            Application.Current.SavePropertiesAsync();
        }

        private void SendAutoLogout(string error)
        {
            // The page being shown handles it (BaseViewModel): a PIN prompt while the PIN session is
            // valid, the login page otherwise.
            MessagingCenter.Send<object, string>(this, AppConstants.MessagingCenter.AutoLogoutMessage, error);
        }

        private static DateTime GetLastKnownAppActivityTime()
        {
            // The time of the last successful hub call or touch; none counts as long ago.
            return Application.Current.Properties.TryGetValue(AppConstants.ApplicationProperties.LastKnownAppActivityTime, out var lastKnownAppActivityTime) &&
                   lastKnownAppActivityTime is DateTime lastActivity
                ? lastActivity
                : DateTime.MinValue;
        }
    }
}
