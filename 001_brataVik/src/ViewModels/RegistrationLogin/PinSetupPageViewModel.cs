/*
 * Collects a six-digit PIN twice from the inherited entry buffer CurrentFilledPassword. When both
 * entries match, it stores the PIN through IPinService and resets navigation to ProfilePage.
 * ConfigureOrVerifyPin works as a two-phase state machine: it tells which phase it is in by
 * checking whether the last slot of each nullable array is filled. The first full buffer fills
 * _newPin, and the next one fills _verificationPin and triggers the comparison. A mismatch clears
 * both arrays and counts an attempt, and reaching the allowed count navigates back.
 */
using EnsureThat;
using brataVik.Constants;
using brataVik.Services.Interfaces;
using brataVik.Views;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace brataVik.ViewModels.RegistrationLogin
{
    /// <summary>
    /// This view model initiates the Pin creation or change logic
    /// </summary>
    public class PinSetupPageViewModel : BasePinPageViewModel
    {
        private readonly IPinService _pinService;
        private readonly IAppNavigationService _appNavigationService;

        private string _pinDescriptionLabel;
        public string PinDescriptionLabel
        {
            get { return _pinDescriptionLabel; }
            set => SetProperty(ref _pinDescriptionLabel, value);
        }

        private const string NewPinDescription = "Enter your new PIN";
        private const string VerifyPinDescription = "Verify your new PIN";

        // Temporarily stores the entered and verification pins
        private int?[] _newPin;
        private int?[] _verificationPin;
        /// <summary>
        /// Counts mismatched verifications. Nothing in this class resets it, so it keeps adding up
        /// over repeated tries on the same instance.
        /// </summary>
        private int _attempts;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="appNavigationService">Navigation service</param>
        public PinSetupPageViewModel(IAppNavigationService appNavigationService, IPinService pinService)
            : base(appNavigationService)
        {
            _pinService = EnsureArg.IsNotNull(pinService, nameof(pinService));
            _appNavigationService = EnsureArg.IsNotNull(appNavigationService, nameof(appNavigationService));
            _pinDescriptionLabel = NewPinDescription;
            // Each array starts as six null slots. A null at index 5 is what tells
            // ConfigureOrVerifyPin that the array still waits for entry.
            _newPin = new int?[6];
            _verificationPin = new int?[6];
        }

        /// <summary>
        /// Configures the pin
        /// </summary>
        public override async Task ConfigureOrVerifyPin()
        {
            bool isConfirmed = true;
            // Index 5 is both the first slot written and the slot probed to decide which phase is
            // active.
            int i = 5;
            // Populates the new pin
            if (CurrentFilledPassword.Count == 6 && !_newPin[i].HasValue)
            {
                // Entries are written from index 5 down to 0, so the array holds the buffer's
                // enumeration order reversed. After the loop i is -1.
                foreach (var entry in CurrentFilledPassword)
                {
                    _newPin[i] = entry;
                    i--;
                }

                // Emptying the buffer makes the later Count == 6 checks false in this same call.
                // Because && short-circuits, this also keeps _verificationPin[-1] from being
                // evaluated.
                CurrentFilledPassword.Clear();

                await UpdateVisual_Pin();
                PinDescriptionLabel = VerifyPinDescription;
            }

            // Populates the verification pin
            if (CurrentFilledPassword.Count == 6 && !_verificationPin[i].HasValue)
            {
                i = 5;
                foreach (var entry in CurrentFilledPassword)
                {
                    _verificationPin[i] = entry;
                    i--;
                }

                // Both arrays were filled with the same reversal, so equality element by element
                // means the two entries match. isConfirmed stays true only when this comparison
                // runs and succeeds.
                isConfirmed = _newPin.SequenceEqual(_verificationPin);
            }

            if (CurrentFilledPassword.Count == 6)
            {
                if (isConfirmed)
                {
                    // Clear old Pin, update new
                    string pin = string.Join(string.Empty, _verificationPin);
                    // The string is joined from index 0 upward. For example, a buffer enumerating
                    // 1,2,3,4,5,6 yields "654321".
                    await _pinService.SetPin(pin);

                    await _appNavigationService.ResetStackAndNavigateToAsync<ProfilePage>();
                    return;
                }
                else
                {
                    // reset pin status
                    _newPin = new int?[6];
                    // Fresh all-null arrays send the next full buffer back to the first phase,
                    // which is why the label returns to the new-PIN text.
                    _verificationPin = new int?[6];

                    // update UI
                    PinMismatchedLabelVisibility = true;
                    PinDescriptionLabel = NewPinDescription;
                    CurrentFilledPassword.Clear();
                    await UpdateVisual_Pin();

                    _attempts++;

                    // The check uses equality, so navigation back happens on exactly the mismatch
                    // that brings the count to the allowed number.
                    if (_attempts == AppConstants.PinAuthentication.NumberOfAttemptsAllowed)
                    {
                        await _appNavigationService.GoBackAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Inherited method to run when cancel has been tapped
        /// </summary>
        public override async Task ButtonCancel_Tapped()
        {
            await _appNavigationService.GoBackAsync();
        }
    }
}
