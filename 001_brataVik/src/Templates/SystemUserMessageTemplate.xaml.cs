/*
 * Code-behind for the Grid-based system message view, which loads its XAML.
 */
using Xamarin.Forms;

namespace brataVik.Templates
{
	public partial class SystemUserMessageTemplate : Grid
	{
		public SystemUserMessageTemplate ()
		{
			InitializeComponent ();
		}
	}
}
