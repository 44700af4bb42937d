using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using brataVik.Constants;
using brataVik.Services.Interfaces;
using Xamarin.Forms;

namespace brataVik.ViewModels.RegistrationLogin
{
    /// <summary>
    /// Keypad and six-dot display shared by the PIN entry and PIN setup pages; each digit is
    /// pushed onto CurrentFilledPassword and handed to ConfigureOrVerifyPin.
    /// </summary>
    public abstract class BasePinPageViewModel : BaseViewModel
    {
        private const int PinLength = 6;

        private string _pinOneText = AppConstants.PinAuthentication.BlankPassword;
        private string _pinTwoText = AppConstants.PinAuthentication.BlankPassword;
        private string _pinThreeText = AppConstants.PinAuthentication.BlankPassword;
        private string _pinFourText = AppConstants.PinAuthentication.BlankPassword;
        private string _pinFiveText = AppConstants.PinAuthentication.BlankPassword;
        private string _pinSixText = AppConstants.PinAuthentication.BlankPassword;
        private bool _pinMismatchedLabelVisibility;
        private bool _cancelButtonVisibility = true;
        private bool _deleteButtonVisibility;

        protected BasePinPageViewModel(IAppNavigationService appNavigationService) : base(appNavigationService)
        {
            ButtonZeroCommand = new Command(async () => await ButtonDigit_Tapped(0));
            ButtonOneCommand = new Command(async () => await ButtonDigit_Tapped(1));
            ButtonTwoCommand = new Command(async () => await ButtonDigit_Tapped(2));
            ButtonThreeCommand = new Command(async () => await ButtonDigit_Tapped(3));
            ButtonFourCommand = new Command(async () => await ButtonDigit_Tapped(4));
            ButtonFiveCommand = new Command(async () => await ButtonDigit_Tapped(5));
            ButtonSixCommand = new Command(async () => await ButtonDigit_Tapped(6));
            ButtonSevenCommand = new Command(async () => await ButtonDigit_Tapped(7));
            ButtonEightCommand = new Command(async () => await ButtonDigit_Tapped(8));
            ButtonNineCommand = new Command(async () => await ButtonDigit_Tapped(9));
            ButtonDeleteCommand = new Command(async () => await ButtonDelete_Tapped());
            ButtonCancelCommand = new Command(async () => await ButtonCancel_Tapped());
        }

        /// <summary>
        /// The digits typed so far; enumerating it yields the newest digit first.
        /// </summary>
        public Stack<int> CurrentFilledPassword { get; } = new Stack<int>();

        public string PinOneText
        {
            get => _pinOneText;
            set => SetProperty(ref _pinOneText, value);
        }

        public string PinTwoText
        {
            get => _pinTwoText;
            set => SetProperty(ref _pinTwoText, value);
        }

        public string PinThreeText
        {
            get => _pinThreeText;
            set => SetProperty(ref _pinThreeText, value);
        }

        public string PinFourText
        {
            get => _pinFourText;
            set => SetProperty(ref _pinFourText, value);
        }

        public string PinFiveText
        {
            get => _pinFiveText;
            set => SetProperty(ref _pinFiveText, value);
        }

        public string PinSixText
        {
            get => _pinSixText;
            set => SetProperty(ref _pinSixText, value);
        }

        public bool PinMismatchedLabelVisibility
        {
            get => _pinMismatchedLabelVisibility;
            set => SetProperty(ref _pinMismatchedLabelVisibility, value);
        }

        /// <summary>
        /// Cancel and Delete share one place on the page: Cancel shows while no digit is typed,
        /// Delete once one is.
        /// </summary>
        public bool CancelButtonVisibility
        {
            get => _cancelButtonVisibility;
            set => SetProperty(ref _cancelButtonVisibility, value);
        }

        public bool DeleteButtonVisibility
        {
            get => _deleteButtonVisibility;
            set => SetProperty(ref _deleteButtonVisibility, value);
        }

        public ICommand ButtonZeroCommand { get; }
        public ICommand ButtonOneCommand { get; }
        public ICommand ButtonTwoCommand { get; }
        public ICommand ButtonThreeCommand { get; }
        public ICommand ButtonFourCommand { get; }
        public ICommand ButtonFiveCommand { get; }
        public ICommand ButtonSixCommand { get; }
        public ICommand ButtonSevenCommand { get; }
        public ICommand ButtonEightCommand { get; }
        public ICommand ButtonNineCommand { get; }
        public ICommand ButtonDeleteCommand { get; }
        public ICommand ButtonCancelCommand { get; }

        /// <summary>
        /// Checks or stores the PIN; called after every digit, so it must wait for six itself.
        /// </summary>
        public abstract Task ConfigureOrVerifyPin();

        public abstract Task ButtonCancel_Tapped();

        /// <summary>
        /// Shows a filled dot for each digit typed and a blank one for the rest, and switches
        /// Cancel and Delete.
        /// </summary>
        public Task UpdateVisual_Pin()
        {
            int count = CurrentFilledPassword.Count;

            PinOneText = PinText(count, 1);
            PinTwoText = PinText(count, 2);
            PinThreeText = PinText(count, 3);
            PinFourText = PinText(count, 4);
            PinFiveText = PinText(count, 5);
            PinSixText = PinText(count, 6);

            CancelButtonVisibility = count == 0;
            DeleteButtonVisibility = count > 0;

            return Task.CompletedTask;
        }

        private static string PinText(int count, int position)
        {
            return count >= position ? AppConstants.PinAuthentication.CensoredPassword : AppConstants.PinAuthentication.BlankPassword;
        }

        private async Task ButtonDigit_Tapped(int digit)
        {
            // Digits past the sixth are ignored until the subclass clears the entry.
            if (CurrentFilledPassword.Count >= PinLength)
            {
                return;
            }

            // A new entry hides the message left by the last mismatch.
            PinMismatchedLabelVisibility = false;
            CurrentFilledPassword.Push(digit);
            await UpdateVisual_Pin();
            await ConfigureOrVerifyPin();
        }

        private async Task ButtonDelete_Tapped()
        {
            if (CurrentFilledPassword.Any())
            {
                CurrentFilledPassword.Pop();
            }

            await UpdateVisual_Pin();
        }
    }
}
