/*
 * Grid whose layout comes from its paired XAML, compiled at build time.
 */
using brataVik.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brataVik.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncomingTextMessageTemplate : Grid
    {
        public IncomingTextMessageTemplate()
        {
            // Loads the XAML-declared children; skipping it leaves an empty grid.
            InitializeComponent();
        }
    }
}
