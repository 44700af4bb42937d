/*
 * An empty ScrollView subclass; its parameterless constructor adds nothing to the base behaviour.
 */
using Xamarin.Forms;

namespace brataVik.Controls
{
    public class ChatEditorView : ScrollView
    {
        public ChatEditorView()
        {

        }
    }
}
