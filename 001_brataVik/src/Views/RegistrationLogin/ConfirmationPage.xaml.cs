/*
 * Page built from its XAML markup that stops the hardware back button from leaving it.
 */
using System.ComponentModel.DataAnnotations;
using Xamarin.Forms;

namespace brataVik.Views.RegistrationLogin
{
	public partial class ConfirmationPage : BasePage
	{
		public ConfirmationPage()
		{
            InitializeComponent();
		}
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so Xamarin.Forms skips its default back
            // navigation.
            return true;
        }
        
	}
}
