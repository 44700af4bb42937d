/*
 * Loads the license text bundled as an embedded resource and exposes it line by line for binding.
 * The constructor starts LoadContent on a background task; the file is read asynchronously and
 * split on '\n', and each line is wrapped in a LicenseItem. The finished list replaces
 * LicensesText on the main thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using brataVik.DTO;
using brataVik.Services.Interfaces;
using Xamarin.Essentials;

namespace brataVik.ViewModels
{
	public class LicensesPageViewModel : BaseViewModel
	{
		private List<LicenseItem> _licensesText = new List<LicenseItem>();

		public List<LicenseItem> LicensesText
		{
			get => _licensesText;
			set => SetProperty(ref _licensesText, value);
		}

		public LicensesPageViewModel(IAppNavigationService appNavigationService) : base(appNavigationService)
		{
			// Loading starts on a background task and is not awaited; the page binds to an empty
			// list until the loaded one replaces it.
			Task.Run(LoadContent);
		}

		public async Task LoadContent()
		{
			string text;

			var assembly = Assembly.GetExecutingAssembly();
			using (var stream = assembly.GetManifestResourceStream("brataVik.Files.Licenses.txt"))
			using (var reader = new StreamReader(stream))
			{
				text = await reader.ReadToEndAsync();
			}

			var lines = text.Split('\n');
			var licensesText = new List<LicenseItem>();
			for (var index = 0; index < lines.Length; index++)
			{
				// IsFirst marks index 0, and IsSecond marks index 2, which is the third line, not
				// index 1.
				var lineItem = new LicenseItem()
				{
					LineItem = lines[index],
					IsFirst = index == 0,
					IsSecond = index == 2
				};
				licensesText.Add(lineItem);
			}

			// The property setter raises a change notification for the bound page, so it is
			// assigned on the main thread rather than on the loading task.
			await MainThread.InvokeOnMainThreadAsync(() => LicensesText = licensesText);
		}
	}
}
