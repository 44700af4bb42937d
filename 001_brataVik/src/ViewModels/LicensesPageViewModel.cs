using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using brataVik.DTO;
using brataVik.Services.Interfaces;

namespace brataVik.ViewModels
{
	public class LicensesPageViewModel : BaseViewModel
	{
		public List<LicenseItem> LicensesText { get; set; } = new List<LicenseItem>();

		public LicensesPageViewModel(IAppNavigationService appNavigationService) : base(appNavigationService)
		{
			// Loading starts on a background task and is not awaited, so LicensesText may still be
			// filling when the page first binds to it.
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

			// Splitting on '\n' alone leaves a trailing '\r' on each line when the file has CRLF
			// endings.
			var lines = text.Split('\n');
			for (var index = 0; index < lines.Length; index++)
			{
				var lineItem = new LicenseItem()
				{
					LineItem = lines[index],
					IsFirst = index == 0,
					IsSecond = index == 2
				};
				LicensesText.Add(lineItem);
			}
		}
	}
}
