/*
 * Subclasses the Telerik image editor without adding any behaviour.
 */
namespace ZalreTia.Forms.Controls
{
    public class CustomRadImageEditor : RadImageEditor
    {
        public CustomRadImageEditor()
        {
        }
    }
}
