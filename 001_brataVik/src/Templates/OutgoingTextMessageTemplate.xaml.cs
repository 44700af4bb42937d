/*
 * Grid view whose content comes entirely from its paired XAML markup.
 */
using Xamarin.Forms;

namespace brataVik.Templates
{
    public partial class OutgoingTextMessageTemplate : Grid
    {
        public OutgoingTextMessageTemplate()
        {
            // Builds the XAML-defined children; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
