/*
 * A Label subclass whose appearance comes from compiled XAML, loaded during construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brataVik.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatMessageMetadataTemplate : Label
    {
        public ChatMessageMetadataTemplate()
        {
            // Applies the paired XAML markup; skipping it leaves a bare Label.
            InitializeComponent();
        }
    }
}
